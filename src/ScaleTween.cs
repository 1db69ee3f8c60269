using UnityEngine;

/// <summary>
/// Scales its object from one scale to another over a duration. Several can sit on one object,
/// told apart by id ("in", "out"); Reset restarts the tween, which disables itself when done.
/// </summary>
public class ScaleTween : MonoBehaviour
{
	public string id;
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.one;
	public float duration = 0.3f;

	private float time;
	private bool running;

	public void Reset()
	{
		running = true;
		time = 0f;
		transform.localScale = from;
	}

	void Update()
	{
		if (!running)
			return;
		time += Time.deltaTime;
		float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
		transform.localScale = Vector3.Lerp(from, to, Tween.EaseInOutCubic(t));
		if (t >= 1f)
		{
			running = false;
			enabled = false;
		}
	}
}
