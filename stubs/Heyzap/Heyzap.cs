// Stand-in for the Heyzap ads SDK: rewarded video from a plain ad network. Once fetched an ad is available;
// a shown ad plays to its end and, as the ad network's server does, its incentivized info is posted to the
// publisher's callback URL (an endpoint of the game server stand-in, which the start sets).
using System.Net.Http;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Debug.Log("HeyzapAds: started (stand-in ad network)");
        }
    }

    public class HZIncentivizedShowOptions
    {
        public string IncentivizedInfo;
    }

    /// <summary>Rewarded video: available once Fetch was called; each ad shown is watched to its end.</summary>
    public static class HZIncentivizedAd
    {
        static readonly HttpClient client = new HttpClient();
        static bool fetched;

        /// <summary>Where the ad network's server reports a watched ad: the publisher's callback URL.</summary>
        public static string CallbackUrl;

        public static void Fetch()
        {
            Debug.Log("HZIncentivizedAd: fetched");
            fetched = true;
        }

        public static bool IsAvailable() { return fetched; }

        /// <summary>Plays the ad; the ad network's server then posts the incentivized info to the callback URL.</summary>
        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            string info = options == null ? "" : options.IncentivizedInfo;
            Debug.Log("HZIncentivizedAd: shown and watched, incentivized info " + info);
            if (CallbackUrl != null) client.PostAsync(CallbackUrl, new StringContent(info ?? ""));
        }
    }
}
