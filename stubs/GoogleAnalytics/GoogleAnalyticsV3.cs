// Stand-in for the Google Analytics V3 plugin: sessions and events are logged, nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("GoogleAnalytics: session started");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalytics: event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}
