using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Time and number formats, bounds checks, and platform and device helpers.
/// </summary>
public static class Utilities
{
    private static System.Random random = new System.Random();

    /// <summary>
    /// The two largest units: 90061 s gives "1d 1h", 3720 s "1h 02m", 75 s "1m 15s", 9 s "9s".
    /// </summary>
    public static string SecondsToCuteDate(float seconds) {
        int total = Mathf.Max(0, (int)seconds);
        int days = total / 86400;
        int hours = total % 86400 / 3600;
        int minutes = total % 3600 / 60;
        int secs = total % 60;
        if (days > 0) {
            return string.Format("{0}d {1}h", days, hours);
        }
        if (hours > 0) {
            return string.Format("{0}h {1:00}m", hours, minutes);
        }
        if (minutes > 0) {
            return string.Format("{0}m {1:00}s", minutes, secs);
        }
        return string.Format("{0}s", secs);
    }

    /// <summary>
    /// 1234567 gives "1,234,567".
    /// </summary>
    public static string FormatThousands(int value) {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "cat" gives "Cat".
    /// </summary>
    public static string UppercaseFirst(string s) {
        if (string.IsNullOrEmpty(s)) {
            return string.Empty;
        }
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    /// <summary>
    /// Seconds as hh:mm:ss, 3725 gives "01:02:05".
    /// </summary>
    public static string hours(int seconds) {
        seconds = Mathf.Max(0, seconds);
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>
    /// Seconds as mm:ss, 125.7 gives "02:05".
    /// </summary>
    public static string mmss(float seconds) {
        int total = Mathf.Max(0, (int)seconds);
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }

    /// <summary>
    /// True when inner lies wholly inside outer on x and y.
    /// </summary>
    public static bool ContainBoundsXY(Bounds outer, Bounds inner) {
        return inner.min.x >= outer.min.x && inner.max.x <= outer.max.x
            && inner.min.y >= outer.min.y && inner.max.y <= outer.max.y;
    }

    /// <summary>
    /// True when the top edge of inner lies within outer's height.
    /// </summary>
    public static bool ConstainTop(Bounds outer, Bounds inner) {
        return inner.max.y <= outer.max.y && inner.max.y >= outer.min.y;
    }

    /// <summary>
    /// True when the bottom edge of inner lies within outer's height.
    /// </summary>
    public static bool ConstainBottom(Bounds outer, Bounds inner) {
        return inner.min.y <= outer.max.y && inner.min.y >= outer.min.y;
    }

    /// <summary>
    /// Adds value to the key's count, starting a missing key at value.
    /// </summary>
    public static void addValueToDict(Dictionary<string, int> dict, string key, int value) {
        int old;
        dict.TryGetValue(key, out old);
        dict[key] = old + value;
    }

    /// <summary>
    /// In megabytes.
    /// </summary>
    public static int GetDeviceRamSize() {
        return SystemInfo.systemMemorySize;
    }

    /// <summary>
    /// Puts the window one unit in front of the transition clouds, so it shows while they cover
    /// the screen.
    /// </summary>
    public static void MoveBeforeClouds(GameObject window) {
        Vector3 position = window.transform.position.getWithZ(_.windowManager.cloudTransition.getCloudsPosition().z - 1f);
        Chui.Widget widget = window.GetComponent<Chui.Widget>();
        if (widget != null) {
            widget.SetWorldPosition(position);
        } else {
            window.transform.position = position;
        }
    }

    public static GameObject GetGiftPrefab(string prefabId) {
        return Resources.Load<GameObject>("UI/GiftShop/prefabs/" + prefabId);
    }

    /// <summary>
    /// The first IPv4 address of this device, or an empty string when it has none.
    /// </summary>
    public static string GetIpAddress() {
        try {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName())) {
                if (address.AddressFamily == AddressFamily.InterNetwork) {
                    return address.ToString();
                }
            }
        } catch (SocketException) {
        }
        return string.Empty;
    }

    /// <summary>
    /// Eight random lower-case letters.
    /// </summary>
    public static string RandomString() {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < 8; i++) {
            sb.Append((char)('a' + random.Next(26)));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The server's timestamps are Unix seconds; any other text is read as a date.
    /// </summary>
    public static DateTime GetDateTimeFromString(string timestamp) {
        long seconds;
        if (long.TryParse(timestamp, out seconds)) {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }
        return DateTime.Parse(timestamp, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The platform name the backend's login and locale calls take.
    /// </summary>
    public static string GetPlatform() {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
    }

    /// <summary>
    /// The query parameters of a link, unescaped; "x://a?b=1&amp;c=2" gives b=1 and c=2. Null or no
    /// query gives an empty dictionary.
    /// </summary>
    public static Dictionary<string, string> GetUrlParams(string url) {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(url) || url.IndexOf('?') < 0) {
            return result;
        }
        string query = url.Substring(url.IndexOf('?') + 1);
        if (query.IndexOf('#') >= 0) {
            query = query.Substring(0, query.IndexOf('#'));
        }
        foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
            string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            result[key] = value;
        }
        return result;
    }
}
