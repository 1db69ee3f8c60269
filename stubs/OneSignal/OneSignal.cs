// Stand-in for the OneSignal push SDK: a local player id and token, notifications only from a test's call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
    public delegate void IdsAvailable(string playerID, string pushToken);

    static NotificationReceived handler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        handler = inNotificationDelegate;
        Debug.Log("OneSignal: init (stand-in, no push service)");
    }

    /// <summary>Calls back with this device's player id, kept in PlayerPrefs, and a local push token.</summary>
    public static void GetIdsAvailable(IdsAvailable inIdsAvailableDelegate)
    {
        string id = PlayerPrefs.GetString("OneSignalStandInPlayerId", "");
        if (id == "")
        {
            id = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("OneSignalStandInPlayerId", id);
        }
        if (inIdsAvailableDelegate != null) inIdsAvailableDelegate(id, "local-" + id);
    }

    /// <summary>Test hook: the player opened a notification (isActive: while the app was in front).</summary>
    public static void DeliverNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        if (handler != null) handler(message, additionalData ?? new Dictionary<string, object>(), isActive);
    }
}
