// Stand-in for the Bezier curve plugin: BezierCurve (points along a curve) and BezierController (moves along it).
using System;
using UnityEngine;

/// <summary>A Bézier curve through the control points (local to this object; the first and last are its ends).</summary>
public class BezierCurve : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];

    /// <summary>The world position at t (0..1) along the curve; the object's position when it has no points.</summary>
    public Vector3 GetPointAt(float t)
    {
        if (points == null || points.Length == 0) return transform.position;
        t = Mathf.Clamp01(t);
        var p = (Vector3[])points.Clone();
        for (int n = p.Length - 1; n > 0; n--)
            for (int i = 0; i < n; i++)
                p[i] = Vector3.Lerp(p[i], p[i + 1], t);
        return transform.TransformPoint(p[0]);
    }
}

/// <summary>Moves its object along bezierCurve over `duration` seconds, then calls the end callback.</summary>
public class BezierController : MonoBehaviour
{
    public BezierCurve bezierCurve;
    public float duration = 1f;

    [NonSerialized] float elapsed;
    [NonSerialized] bool playing;
    [NonSerialized] Action onEnd;

    public void Play(Action onEnd)
    {
        this.onEnd = onEnd;
        elapsed = 0f;
        playing = true;
        if (bezierCurve != null) transform.position = bezierCurve.GetPointAt(0f);
    }

    /// <summary>Stops where it is; the end callback is not called.</summary>
    public void Stop()
    {
        playing = false;
        onEnd = null;
    }

    void Update()
    {
        if (!playing) return;
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        if (bezierCurve != null) transform.position = bezierCurve.GetPointAt(t);
        if (t < 1f) return;
        playing = false;
        var end = onEnd;
        onEnd = null;
        if (end != null) end();
    }
}
