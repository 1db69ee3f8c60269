using System.Collections;
using UnityEngine;

/// <summary>
/// One bundle from the server's list: downloaded from its url unless this version is cached, or
/// loaded at once when it has no url.
/// </summary>
public class AssetBundleLoader
{
    public LocaleAndBundles.Bundle bundle;

    private bool loading;

    public bool IsLoaded { get; private set; }

    public AssetBundleLoader(LocaleAndBundles.Bundle bundle, bool loaded = false) {
        this.bundle = bundle;
        IsLoaded = loaded;
    }

    /// <summary>
    /// The version last downloaded is kept in PlayerPrefs, as the download cache.
    /// </summary>
    public bool IsCached {
        get { return string.IsNullOrEmpty(bundle.url) || PlayerPrefs.GetInt(CacheKey, -1) == bundle.version; }
    }

    private string CacheKey {
        get { return "AssetBundle_" + bundle.name; }
    }

    /// <summary>
    /// A failed download is logged and the bundle counts as loaded, so its assets come as blank
    /// placeholders and nothing waits for ever.
    /// </summary>
    public IEnumerator Load() {
        if (loading) {
            while (!IsLoaded) {
                yield return null;
            }
        }
        if (IsLoaded) {
            yield break;
        }
        loading = true;
        if (!IsCached) {
            WWW www = new WWW(bundle.url);
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                PlayerPrefs.SetInt(CacheKey, bundle.version);
            } else {
                Debug.LogError("Bundle " + bundle.name + " failed: " + www.error);
            }
        }
        IsLoaded = true;
        loading = false;
    }
}
