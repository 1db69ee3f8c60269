// Stand-in for the Unity engine: Social (platform game services) as a plain local stand-in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Local platform: Authenticate succeeds unless Engine.SocialSignInSucceeds is false; scores and progress are logged.</summary>
    public static class Social
    {
        internal static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser { get { return user; } }
        /// <summary>
        /// Only logs in this stub, where Unity on a real platform shows the leaderboard UI.
        /// </summary>
        public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board);
            callback?.Invoke(user.authenticated);
        }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(user.authenticated);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    class LocalUser : ILocalUser
    {
        internal bool signedIn;
        public string userName { get { return signedIn ? "Local Player" : ""; } }
        public string id { get { return signedIn ? "local" : "0"; } }
        public bool authenticated { get { return signedIn; } }
        public void Authenticate(Action<bool> callback)
        {
            signedIn = Engine.SocialSignInSucceeds;
            callback?.Invoke(signedIn);
        }
    }
}
