// Stand-in for the Facebook SDK: the access token and the result types its calls hand back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>The stand-in's token names its user, so a backend can tell users apart by it.</summary>
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            // The SDK fills TokenString with the token Facebook issues, which expires and is
            // reissued; here it is built from the user id, so it never changes for a user.
            TokenString = "standin-token-" + userId;
            Permissions = permissions.ToList();
        }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult { string PostId { get; } }

    public interface IAppLinkResult : IResult { string Url { get; } }

    class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAppLinkResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string PostId { get; set; }
        public string Url { get; set; }
    }
}
