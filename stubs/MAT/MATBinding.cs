// Stand-in for the MAT (Tune) attribution SDK: logs what it is given.
using UnityEngine;

namespace MATSDK
{
    public struct MATEvent
    {
        public string name;
        public double? revenue;
        public string currencyCode;
        public string advertiserRefId;

        public MATEvent(string name)
        {
            this.name = name;
            revenue = null;
            currencyCode = null;
            advertiserRefId = null;
        }
    }

    public static class MATBinding
    {
        public static void Init(string advertiserId, string conversionKey)
        {
            Debug.Log("MAT stand-in: Init " + advertiserId);
        }

        public static void MeasureSession()
        {
            Debug.Log("MAT stand-in: MeasureSession");
        }

        public static void CheckForDeferredDeeplink()
        {
            Debug.Log("MAT stand-in: CheckForDeferredDeeplink");
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("MAT stand-in: SetUserId " + userId);
        }

        /// <summary>
        /// Only logs the fields, unlike the real SDK, which sends the event to its attribution
        /// service; here nothing leaves the process.
        /// </summary>
        public static void MeasureEvent(MATEvent matEvent)
        {
            Debug.Log("MAT stand-in: MeasureEvent " + matEvent.name + " " + matEvent.revenue + " " + matEvent.currencyCode + " " + matEvent.advertiserRefId);
        }
    }
}
