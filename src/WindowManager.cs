using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens catalogue windows as children of this object, each in front of the ones already open,
/// and keeps them until they close. While a window stands over others a dark blende lies just
/// behind it. Also holds the throbber with the input blocking, and the cloud transition.
/// </summary>
public class WindowManager : MonoBehaviour
{
    /// <summary>
    /// One open window. The events tell it about the other windows and the blende.
    /// </summary>
    public class OpenedWindow
    {
        public WindowsCatalogue.Window window;
        public GameObject gameObject;

        public Action<string> OnAnotherWindowOpen;
        public Action<string> OnAnotherWindowClose;
        public Action OnBlendeAdded;
        public Action OnBlendeRemoved;
    }

    public CloudTransition cloudTransition;
    /// <summary>
    /// The dark layer; without one an empty object keeps its place.
    /// </summary>
    public GameObject blendePrefab;
    /// <summary>
    /// Z distance between a window and the one it is opened over; smaller z is nearer the viewer.
    /// </summary>
    public float windowSpacing = 10f;

    private List<OpenedWindow> openedWindows = new List<OpenedWindow>();
    private GameObject blende;

    /// <summary>
    /// The window is named as its prefab, the name the other windows' events get.
    /// </summary>
    public GameObject OpenWindow(WindowsCatalogue.Window window) {
        GameObject prefab = window.Prefab;
        if (prefab == null) {
            Debug.LogError("No window prefab at " + window.path);
            return null;
        }
        Forget();
        GameObject instance = Instantiate(prefab) as GameObject;
        instance.name = prefab.name;
        instance.transform.SetParent(transform, false);
        float z = openedWindows.Count > 0 ? FrontZ() - windowSpacing : 0f;
        SetZ(instance, z);

        List<OpenedWindow> others = new List<OpenedWindow>(openedWindows);
        openedWindows.Add(new OpenedWindow { window = window, gameObject = instance });
        foreach (OpenedWindow other in others) {
            if (other.OnAnotherWindowOpen != null) other.OnAnotherWindowOpen(instance.name);
        }
        RepositionBlende();
        return instance;
    }

    /// <summary>
    /// Null, or a window closed before, is let through.
    /// </summary>
    public void CloseWindow(GameObject window) {
        if (window == null) {
            return;
        }
        OpenedWindow opened = openedWindows.Find(w => w.gameObject == window);
        if (opened != null) {
            Close(new List<OpenedWindow> { opened });
        } else {
            Destroy(window);
        }
    }

    public void CloseWindow(Component window) {
        if (window == null) {
            return;
        }
        CloseWindow(window.gameObject);
    }

    /// <summary>
    /// The newest open instance of the window, or null.
    /// </summary>
    public GameObject GetOpenedWindow(WindowsCatalogue.Window window) {
        OpenedWindow opened = GetOpenedWindowClass(window);
        return opened != null ? opened.gameObject : null;
    }

    public OpenedWindow GetOpenedWindowClass(WindowsCatalogue.Window window) {
        Forget();
        return openedWindows.FindLast(w => w.window == window);
    }

    public int GetOpenedWindowsCount() {
        Forget();
        return openedWindows.Count;
    }

    public void CloseAllWindows() {
        Close(new List<OpenedWindow>(openedWindows));
    }

    /// <summary>
    /// Keeps the windows with that name open.
    /// </summary>
    public void CloseAllWindowsButNotMe(string name) {
        Close(openedWindows.FindAll(w => w.gameObject == null || w.gameObject.name != name));
    }

    /// <summary>
    /// Puts an open window in front of all the others.
    /// </summary>
    public void MoveToFront(GameObject window) {
        OpenedWindow opened = openedWindows.Find(w => w.gameObject == window);
        if (opened == null) {
            return;
        }
        float z = FrontZ() - windowSpacing;
        openedWindows.Remove(opened);
        openedWindows.Add(opened);
        SetZ(window, z);
        RepositionBlende();
    }

    /// <summary>
    /// Shows the throbber and blocks touch until DisposeThrobberAndEnableInput.
    /// </summary>
    public void CreateThrobberAndBlockInput() {
        cloudTransition.ShowThrobber();
        @_.BlockTouch();
    }

    public void DisposeThrobberAndEnableInput() {
        cloudTransition.DestroyThrobber();
        @_.EnableTouch();
    }

    /// <summary>
    /// A throbber of its own at the given scale, for the caller to place and destroy.
    /// </summary>
    public GameObject CreateThrobber(Vector3 scale) {
        GameObject throbber = Instantiate(cloudTransition.ThrobberPrefab) as GameObject;
        throbber.SetActive(true);
        throbber.transform.localScale = scale;
        return throbber;
    }

    /// <summary>
    /// Takes the blende away now; the next window opened or closed puts it back if it is due.
    /// </summary>
    public void RemoveBlende() {
        if (blende == null) {
            return;
        }
        Destroy(blende);
        blende = null;
        foreach (OpenedWindow opened in new List<OpenedWindow>(openedWindows)) {
            if (opened.OnBlendeRemoved != null) opened.OnBlendeRemoved();
        }
    }

    /// <summary>
    /// Lays the blende just behind the front window when that window stands over another one.
    /// The tutorial's overlays (its blende and text windows) darken nothing themselves, so the
    /// window under them keeps the place. Windows under the blende get OnBlendeAdded when it comes
    /// and every window gets OnBlendeRemoved when it goes.
    /// </summary>
    public void RepositionBlende() {
        Forget();
        int front = openedWindows.FindLastIndex(w => !IsTutorialOverlay(w.window));
        if (front < 1) {
            RemoveBlende();
            return;
        }
        bool added = blende == null;
        if (added) {
            blende = blendePrefab != null ? Instantiate(blendePrefab) as GameObject : new GameObject("Blende");
            blende.name = "Blende";
            blende.transform.SetParent(transform, false);
        }
        SetZ(blende, openedWindows[front].gameObject.transform.localPosition.z + windowSpacing / 2f);
        if (added) {
            for (int i = 0; i < front; i++) {
                if (openedWindows[i].OnBlendeAdded != null) openedWindows[i].OnBlendeAdded();
            }
        }
    }

    private bool IsTutorialOverlay(WindowsCatalogue.Window window) {
        WindowsCatalogue catalogue = @_.WindowsCatalogue;
        return window == catalogue.blende || window == catalogue.tutorialWindow || window == catalogue.tutorialWindow2;
    }

    /// <summary>
    /// Destroys the windows, then tells the ones left which closed.
    /// </summary>
    private void Close(List<OpenedWindow> toClose) {
        foreach (OpenedWindow opened in toClose) {
            openedWindows.Remove(opened);
            if (opened.gameObject != null) {
                Destroy(opened.gameObject);
            }
        }
        foreach (OpenedWindow opened in toClose) {
            string name = opened.window.Prefab != null ? opened.window.Prefab.name : opened.window.path;
            foreach (OpenedWindow other in new List<OpenedWindow>(openedWindows)) {
                if (other.OnAnotherWindowClose != null) other.OnAnotherWindowClose(name);
            }
        }
        RepositionBlende();
    }

    /// <summary>
    /// Drops the windows that were destroyed without CloseWindow.
    /// </summary>
    private void Forget() {
        openedWindows.RemoveAll(w => w.gameObject == null);
    }

    private float FrontZ() {
        float z = 0f;
        foreach (OpenedWindow opened in openedWindows) {
            z = Mathf.Min(z, opened.gameObject.transform.localPosition.z);
        }
        return z;
    }

    /// <summary>
    /// Only z changes; the widget's layout keeps it.
    /// </summary>
    private static void SetZ(GameObject go, float z) {
        go.transform.localPosition = go.transform.localPosition.getWithZ(z);
    }
}
