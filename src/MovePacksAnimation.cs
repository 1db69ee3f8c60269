using System;
using UnityEngine;
using Chui;

/// <summary>
/// Slides the carousel packs sideways by a distance over a duration; the owner calls Do every
/// frame until it returns true, and onFinish runs once at that point.
/// </summary>
public class MovePacksAnimation
{
	private GameObject[] packs;
	private Vector3[] startPositions;
	private float duration;
	private float distance;
	private Action onFinish;
	private float time;
	private bool done;

	public MovePacksAnimation(GameObject[] packs, float duration, float distance, Action onFinish)
	{
		this.packs = packs;
		this.duration = duration;
		this.distance = distance;
		this.onFinish = onFinish;
		startPositions = new Vector3[packs.Length];
		for (int i = 0; i < packs.Length; i++)
			startPositions[i] = packs[i].GetComponent<Widget>().GetLocalPosition();
	}

	public bool Do(float dt)
	{
		if (done)
			return true;
		time += dt;
		float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
		float eased = Tween.EaseInOutCubic(t);
		for (int i = 0; i < packs.Length; i++)
		{
			// A pack destroyed during the slide is skipped.
			if (packs[i] == null)
				continue;
			packs[i].GetComponent<Widget>().SetLocalPosition(startPositions[i] + new Vector3(distance * eased, 0, 0));
		}
		if (t < 1f)
			return false;
		done = true;
		if (onFinish != null)
			onFinish();
		return true;
	}
}
