/*
 * Fills a bar by setting its widget's relative top anchor to the progress.
 */
using Chui;
using UnityEngine;

public class VerticalProgressBar : MonoBehaviour
{
    public AnchoredWidget progressBar;
    public void SetProgress(float progress)
    {
        progressBar.topAnchor.relative = progress;
    }
}
