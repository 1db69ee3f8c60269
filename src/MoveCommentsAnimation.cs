using System;
using UnityEngine;
using Chui;

/// <summary>
/// Slides the comment block vertically to a target local height over a duration (PhotoWindow
/// toggles between photo and comments). onStart runs on the first Do, onFinish once the block is
/// in place; Do returns true from then on.
/// </summary>
public class MoveCommentsAnimation
{
	private Widget widget;
	private Vector3 startPosition;
	private float duration;
	private float targetY;
	private Action onStart;
	private Action onFinish;
	private float time;
	private bool started;
	private bool done;

	public MoveCommentsAnimation(GameObject comments, float duration, float targetY, Action onStart, Action onFinish)
	{
		this.widget = comments.GetComponent<Widget>();
		this.startPosition = widget.GetLocalPosition();
		this.duration = duration;
		this.targetY = targetY;
		this.onStart = onStart;
		this.onFinish = onFinish;
	}

	public bool Do(float dt)
	{
		if (done)
			return true;
		if (!started)
		{
			started = true;
			if (onStart != null)
				onStart();
		}
		time += dt;
		float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
		Vector3 position = startPosition;
		position.y = Mathf.Lerp(startPosition.y, targetY, Tween.EaseInOutCubic(t));
		widget.SetLocalPosition(position);
		if (t < 1f)
			return false;
		done = true;
		if (onFinish != null)
			onFinish();
		return true;
	}
}
