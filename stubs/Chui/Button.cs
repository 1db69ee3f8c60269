// Stand-in for the Chui UI library: Button (global), a clickable widget with a label.
using System;
using UnityEngine;
using Chui;

/// <summary>
/// Calls its click listener when Chui.Touch clicks it (or a child), unless disabled: a click on a
/// disabled button does nothing. `text` is the label, shown by the first TextContent below it on Refresh.
/// </summary>
public class Button : MonoBehaviour
{
    public bool isDisabled;
    public string text;
    [NonSerialized] Action<TouchInfo> clickListener;

    public string Text
    {
        get { return text; }
        set
        {
            text = value;
            var label = GetComponentInChildren<TextContent>(true);
            if (label != null) label.text = value;
        }
    }

    public void SetClickListener(Action<TouchInfo> listener)
    {
        clickListener = listener;
    }

    public void SetEnabled(bool enabled)
    {
        isDisabled = !enabled;
        Refresh();
    }

    /// <summary>Shows the label text, when one is set.</summary>
    public void Refresh()
    {
        if (string.IsNullOrEmpty(text)) return;
        var label = GetComponentInChildren<TextContent>(true);
        if (label != null) label.text = text;
    }

    /// <summary>Refreshes the label and lays the button's widget out again.</summary>
    public void Revalidate()
    {
        Refresh();
        var w = GetComponent<Widget>();
        if (w != null) w.RevalidateHierarchy();
    }

    internal void Click(TouchInfo touch)
    {
        if (isDisabled || clickListener == null) return;
        clickListener(touch);
    }
}
