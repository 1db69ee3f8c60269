using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bundles the locale call lists, and the assets loaded by name. No bundle holds real art
/// here, so an asset comes through Resources, a blank placeholder when missing.
/// </summary>
public class AssetBundleManager
{
    private List<AssetBundleLoader> loaders = new List<AssetBundleLoader>();

    public void Init(List<LocaleAndBundles.Bundle> bundles) {
        loaders = bundles.ConvertAll(b => new AssetBundleLoader(b));
    }

    /// <summary>
    /// The bundles that still have to be downloaded.
    /// </summary>
    public List<AssetBundleLoader> GetNotCachedBundles() {
        return loaders.FindAll(l => !l.IsLoaded && !l.IsCached);
    }

    /// <summary>
    /// Loads the bundles one after another; with none listed it ends at once.
    /// </summary>
    public IEnumerator LoadAllBundles() {
        foreach (AssetBundleLoader loader in loaders.ToArray()) {
            yield return loader.Load();
        }
    }

    public bool IsLoaded {
        get { return loaders.TrueForAll(l => l.IsLoaded); }
    }

    /// <summary>
    /// The main content bundle; loaded already when the server lists none.
    /// </summary>
    public AssetBundleLoader content {
        get { return GetLoader("content"); }
    }

    /// <summary>
    /// The first-play tutorial bundle; loaded already when the server lists none.
    /// </summary>
    public AssetBundleLoader tutorial {
        get { return GetLoader("tutorial"); }
    }

    /// <summary>
    /// Preload only loads the asset ahead of its use.
    /// </summary>
    public T LoadAsset<T>(string name, bool preload = false) where T : Object {
        return Resources.Load<T>(name);
    }

    private AssetBundleLoader GetLoader(string name) {
        AssetBundleLoader loader = loaders.Find(l => l.bundle.name == name);
        return loader ?? new AssetBundleLoader(new LocaleAndBundles.Bundle { name = name }, true);
    }
}
