// Stand-in for the Heyzap ads SDK: rewarded video with no ad available unless a test makes one available.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Debug.Log("HeyzapAds: started (stand-in, no ad network)");
        }
    }

    public class HZIncentivizedShowOptions
    {
        public string IncentivizedInfo;
    }

    /// <summary>
    /// Rewarded video. No ad is ever fetched; IsAvailable is true only after a test's own
    /// SetAdAvailable(true), and showing an ad uses it up (as a shown ad must be fetched again).
    /// </summary>
    public static class HZIncentivizedAd
    {
        static bool available;

        /// <summary>The options of the last ad shown, or null.</summary>
        public static HZIncentivizedShowOptions LastShownOptions { get; private set; }

        /// <summary>Test hook: makes an ad available (or not).</summary>
        public static void SetAdAvailable(bool value) { available = value; }

        public static void Fetch()
        {
            Debug.Log("HZIncentivizedAd: fetch (stand-in, no ad network)");
        }

        public static bool IsAvailable() { return available; }

        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            Debug.Log("HZIncentivizedAd: show, incentivized info " + (options == null ? "none" : options.IncentivizedInfo));
            LastShownOptions = options;
            available = false;
        }
    }
}
