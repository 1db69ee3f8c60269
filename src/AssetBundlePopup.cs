using System.Collections.Generic;
using Chui;
using UnityEngine;

/// <summary>
/// Shows how many of the given bundles are loaded; whoever opened it closes it.
/// </summary>
public class AssetBundlePopup : MonoBehaviour
{
    public TextContent progressLabel;
    /// <summary>
    /// Its right anchor follows the progress, 0 empty to 1 full.
    /// </summary>
    public AnchoredWidget progressBar;

    private List<AssetBundleLoader> loaders = new List<AssetBundleLoader>();

    public void Init(List<AssetBundleLoader> loaders) {
        this.loaders = loaders;
        ShowProgress();
    }

    void Update() {
        ShowProgress();
    }

    private void ShowProgress() {
        int loaded = loaders.FindAll(l => l.IsLoaded).Count;
        float progress = loaders.Count > 0 ? (float)loaded / loaders.Count : 1f;
        progressLabel.text = string.Format("{0}%", Mathf.RoundToInt(progress * 100f));
        progressBar.rightAnchor.relative = progress;
        progressBar.Revalidate();
    }
}
