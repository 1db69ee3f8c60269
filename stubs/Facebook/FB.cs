// Stand-in for the Facebook SDK (Facebook.Unity.FB): a local sign-in with a local access token and local graph answers; nothing reaches Facebook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class FB
    {
        const string SavedUserKey = "FB.StandIn.UserId";
        const string SavedPermissionsKey = "FB.StandIn.Permissions";

        /// <summary>Test hook: the next login dialog is cancelled by the user.</summary>
        public static bool StandInRefuseNextLogin;
        /// <summary>Test hook: the user declines the user_friends permission in every login dialog.</summary>
        public static bool StandInRefuseFriendsPermission;
        /// <summary>Test hook: the next request dialog is cancelled by the user.</summary>
        public static bool StandInCancelNextRequest;

        /// <summary>The stand-in's Facebook user and the friends it may invite.</summary>
        public static string StandInUserId = "100000000000001";
        public static string StandInUserName = "Stand-in User";
        public static List<KeyValuePair<string, string>> StandInInvitableFriends = new List<KeyValuePair<string, string>> {
            new KeyValuePair<string, string>("invitable-1", "Ann Example"),
            new KeyValuePair<string, string>("invitable-2", "Bob Example"),
            new KeyValuePair<string, string>("invitable-3", "Cid Example"),
        };

        static int requestCount;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// Restores the token kept from an earlier login, as the SDK does, and calls back at once.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            string userId = PlayerPrefs.GetString(SavedUserKey, "");
            if (userId != "" && AccessToken.CurrentAccessToken == null)
            {
                string[] permissions = PlayerPrefs.GetString(SavedPermissionsKey, "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                AccessToken.CurrentAccessToken = new AccessToken(userId, permissions);
            }
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB stand-in: ActivateApp");
        }

        /// <summary>
        /// The login dialog: grants the asked permissions (less the refused ones) to the stand-in
        /// user, or is cancelled, which leaves any earlier login as it was.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new StandInResult();
            if (StandInRefuseNextLogin)
            {
                StandInRefuseNextLogin = false;
                result.Cancelled = true;
            }
            else
            {
                List<string> granted = permissions.Where(p => !(StandInRefuseFriendsPermission && p == "user_friends")).ToList();
                AccessToken.CurrentAccessToken = new AccessToken(StandInUserId, granted);
                PlayerPrefs.SetString(SavedUserKey, StandInUserId);
                PlayerPrefs.SetString(SavedPermissionsKey, string.Join(",", granted));
                PlayerPrefs.Save();
            }
            result.AccessToken = AccessToken.CurrentAccessToken;
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(SavedUserKey);
            PlayerPrefs.DeleteKey(SavedPermissionsKey);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Answers "/me" (id, name), "/{id}/picture" (a blank texture) and "/me/invitable_friends"
        /// (the stand-in list, in the Graph API's JSON shape) for a logged-in user.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new StandInResult();
            string path = query.Split('?')[0].TrimEnd('/');
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            else if (path.EndsWith("/picture"))
            {
                result.Texture = new Texture2D(128, 128);
            }
            else if (path == "/me/invitable_friends" || path == "me/invitable_friends")
            {
                var data = StandInInvitableFriends.Select(f => new Dictionary<string, object> {
                    { "id", f.Key },
                    { "name", f.Value },
                    { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", true }, { "url", "" } } } } },
                }).ToList();
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } });
            }
            else if (path == "/me" || path == "me")
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInUserName } };
                result.RawResult = JsonSerializer.Serialize(result.ResultDictionary);
            }
            else
            {
                result.Error = "the stand-in does not answer " + query;
            }
            if (callback != null) callback(result);
        }

        /// <summary>
        /// The request dialog: sent to the given ids, or, with none given, to every invitable friend.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new StandInResult();
            result.To = to != null ? to.ToList() : StandInInvitableFriends.Select(f => f.Key).ToList();
            result.RequestID = "request-" + (++requestCount);
            if (StandInCancelNextRequest) { StandInCancelNextRequest = false; result.Cancelled = true; result.To = new List<string>(); }
            Debug.Log("FB stand-in: AppRequest \"" + message + "\" to " + string.Join(",", result.To));
            if (callback != null) callback(result);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            var result = new StandInResult();
            result.PostId = StandInUserId + "_" + (++requestCount);
            Debug.Log("FB stand-in: FeedShare " + linkName + " / " + linkCaption + " / " + linkDescription + " " + link);
            if (callback != null) callback(result);
        }

        /// <summary>The app was not opened from a link here, so the url is empty.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(new StandInResult { Url = "" });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB stand-in: LogPurchase " + logPurchase + " " + currency);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB stand-in: LogAppEvent " + logEvent);
        }

        public static class Mobile
        {
            /// <summary>No install came from a deferred link here, so the url is empty.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                if (callback != null) callback(new StandInResult { Url = "" });
            }
        }
    }
}
