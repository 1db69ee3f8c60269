using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's one door to the Facebook SDK: login, account connect, names and pictures, invites,
/// share, app links and payment logging.
/// </summary>
public class FacebookWrapper
{
    public class LoginResult
    {
        public bool isLoggedIn;
        public bool arePermissionsGranted;
    }

    public class InvitableFriendsResult
    {
        public int count;
        public bool cancelled;
    }

    /// <summary>
    /// user_friends is needed for the party and invite friend lists.
    /// </summary>
    private static readonly List<string> permissions = new List<string> { "public_profile", "user_friends" };

    public bool IsLoggedIn {
        get { return FB.IsLoggedIn; }
    }

    /// <summary>
    /// Null while nobody is logged in.
    /// </summary>
    public string AccessToken {
        get { return FB.IsLoggedIn ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : null; }
    }

    public void Init(Action callback) {
        if (FB.IsInitialized) {
            FB.ActivateApp();
            if (callback != null) callback();
            return;
        }
        FB.Init(() => {
            FB.ActivateApp();
            if (callback != null) callback();
        });
    }

    /// <summary>
    /// The result says whether a user is logged in and whether every asked permission was granted;
    /// a cancelled dialog leaves any earlier login as it was.
    /// </summary>
    public void Login(Action<LoginResult> callback) {
        Action login = () => FB.LogInWithReadPermissions(permissions, (ILoginResult res) => {
            callback(new LoginResult {
                isLoggedIn = FB.IsLoggedIn,
                arePermissionsGranted = FB.IsLoggedIn && permissions.All(p => Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(p))
            });
        });
        if (FB.IsInitialized) {
            login();
        } else {
            Init(login);
        }
    }

    public void Logout() {
        FB.LogOut();
    }

    public bool IsUserFriendsGranted() {
        return FB.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains("user_friends");
    }

    /// <summary>
    /// Connects the running player to Facebook: after a granted login the server links the account
    /// and the game goes on with the player's data and the caller's callback. When that Facebook
    /// account already has a player of its own, the game reloads as it, as a start with it does.
    /// A refused login does nothing, so the caller's popup stays open.
    /// </summary>
    public void ConnectAccount(Action callback) {
        Login((LoginResult res) => {
            if (res.isLoggedIn && res.arePermissionsGranted) {
                _.endpoints.ConnectAccount(AccessToken, (ConnectAccountResponse response) => {
                    if (response.reload) {
                        _.windowManager.CloseAllWindows();
                        _.windowManager.cloudTransition.ShowClouds();
                        _.initializer.FacebookLogin();
                        return;
                    }
                    _.SetAccountType(AccountType.FACEBOOK);
                    _.cookies = new Cookies(response.authId);
                    _.UpdatePlayerData(response.playerData);
                    if (callback != null) callback();
                });
            }
        });
    }

    /// <summary>
    /// The server unlinks Facebook and the game goes on with the same player as the device's
    /// account, so the next start signs in by device. An error leaves the account connected.
    /// </summary>
    public void DisconnectAccount() {
        _.endpoints.DisconnectAccount(SystemInfo.deviceUniqueIdentifier, (DisconnectAccountResponse res) => {
            if (res.error != null) {
                Debug.LogError(res.error);
                return;
            }
            Logout();
            _.SetAccountType(AccountType.DEVICE);
            _.cookies = new Cookies(res.authId);
        });
    }

    public void ActivateApp() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Calls back only when the install came from a deferred app link.
    /// </summary>
    public void GetDeferredUrl(Action<string> callback) {
        FB.Mobile.FetchDeferredAppLinkData((IAppLinkResult res) => {
            if (string.IsNullOrEmpty(res.Error) && !string.IsNullOrEmpty(res.Url)) {
                callback(res.Url);
            }
        });
    }

    /// <summary>
    /// The link the app was opened with; empty when there was none.
    /// </summary>
    public void GetAppLink(Action<string> callback) {
        FB.GetAppLink((IAppLinkResult res) => {
            callback(string.IsNullOrEmpty(res.Error) ? res.Url : null);
        });
    }

    public void GetName(Action<string> callback) {
        FB.API("/me?fields=name", HttpMethod.GET, (IGraphResult res) => {
            if (string.IsNullOrEmpty(res.Error) && res.ResultDictionary != null && res.ResultDictionary.ContainsKey("name")) {
                callback(res.ResultDictionary["name"].ToString());
            }
        });
    }

    public void LoadMyPicture(Action<Texture> callback) {
        LoadPicture("me", callback);
    }

    /// <summary>
    /// A failed load does not call back, so the picture shown stays as it was.
    /// </summary>
    public void LoadPicture(string facebookId, Action<Texture> callback) {
        FB.API("/" + facebookId + "/picture?type=square&width=128&height=128", HttpMethod.GET, (IGraphResult res) => {
            if (string.IsNullOrEmpty(res.Error) && res.Texture != null) {
                callback(res.Texture);
            }
        });
    }

    /// <summary>
    /// The callback runs only when the post went out, not when the dialog was cancelled.
    /// </summary>
    public void Share(string name, string description, string caption, Action callback) {
        FB.FeedShare(link: new Uri(_.AppLink), linkName: name, linkCaption: caption, linkDescription: description, callback: (IShareResult res) => {
            if (string.IsNullOrEmpty(res.Error) && !res.Cancelled && callback != null) {
                callback();
            }
        });
    }

    /// <summary>
    /// The request dialog, where the player picks the friends.
    /// </summary>
    public void AppRequest(string message, Action<InvitableFriendsResult> callback) {
        FB.AppRequest(message, callback: (IAppRequestResult res) => callback(ToInvitableFriendsResult(res)));
    }

    /// <summary>
    /// Null when the list could not be had.
    /// </summary>
    public void GetInvitableFriends(Action<List<InvitableFriend>> callback) {
        FB.API("/me/invitable_friends?limit=5000", HttpMethod.GET, (IGraphResult res) => {
            callback(string.IsNullOrEmpty(res.Error) ? new InvitableFriendResponse(res.RawResult).data : null);
        });
    }

    public void InviteThisGuys(string[] ids, Action<InvitableFriendsResult> callback) {
        FB.AppRequest(_.lockit.Get("fb_invitation_send_message", _.language), ids, callback: (IAppRequestResult res) => callback(ToInvitableFriendsResult(res)));
    }

    public void LogPaymentSuccess(float amount, string currency) {
        FB.LogPurchase(amount, currency);
    }

    public void LogPaymentFailed() {
        FB.LogAppEvent("payment_failed");
    }

    private static InvitableFriendsResult ToInvitableFriendsResult(IAppRequestResult res) {
        bool failed = res.Cancelled || !string.IsNullOrEmpty(res.Error);
        return new InvitableFriendsResult {
            cancelled = failed,
            count = failed || res.To == null ? 0 : res.To.Count()
        };
    }
}
