using System;
using UnityEngine;

/// <summary>
/// The platform's game services (Google Play Games, Game Center) through UnityEngine.Social:
/// sign-in, the stars leaderboard and achievements.
/// </summary>
public static class SocialServisesHelper
{
    public const string achievement_new_pet = "achievement_new_pet";
    public const string achievement_beginner = "achievement_beginner";
    public const string achievement_graduate = "achievement_graduate";
    public const string achievement_party_lover = "achievement_party_lover";

    public const string leaderboard_stars = "leaderboard_stars";

    /// <summary>
    /// Social.Active is already the platform's own service (Google Play Games would be made the
    /// active one here), so nothing has to be set up.
    /// </summary>
    public static void ActivatePlatform() {
    }

    public static void Login(Action<bool> callback) {
        Social.localUser.Authenticate(callback);
    }

    /// <summary>
    /// UnityEngine.Social has no sign-out; the player stays signed in to the platform and the
    /// game stops asking (the caller stores that).
    /// </summary>
    public static void Logout() {
        Debug.Log("Social sign-out is left to the platform");
    }

    public static void ReportScore(int stars) {
        if (Social.localUser.authenticated) {
            Social.ReportScore(stars, leaderboard_stars, (bool success) => { });
        }
    }

    public static void UnlockAchievement(string id) {
        ReportProgress(id, 100.0);
    }

    /// <summary>
    /// The steps made so far are kept under the achievement id and reported as the progress.
    /// </summary>
    public static void IncrementAchievement(string id, int steps) {
        int count = PlayerPrefs.GetInt(id, 0) + steps;
        PlayerPrefs.SetInt(id, count);
        ReportProgress(id, count);
    }

    /// <summary>
    /// Reports a percentage and counts the call under the achievement id, the count that the
    /// caller scales into the next percentage.
    /// </summary>
    public static void ProgressAchievement(string id, int percent) {
        PlayerPrefs.SetInt(id, PlayerPrefs.GetInt(id, 0) + 1);
        ReportProgress(id, percent);
    }

    private static void ReportProgress(string id, double progress) {
        if (Social.localUser.authenticated) {
            Social.ReportProgress(id, progress, (bool success) => { });
        }
    }
}
