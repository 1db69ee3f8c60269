using System;
using System.Collections.Generic;
using UnityEngine;
using Chui;

/// <summary>
/// An item's level and its card progress toward the next level ("owned/needed" over a fill bar).
/// A needed count of zero or less is the highest level: the bar is full and says so.
/// </summary>
public class LevelUpBar : MonoBehaviour
{
	/// <summary>The fill; its right anchor follows the progress from 0 to 1.</summary>
	public AnchoredWidget fill;
	public PetTextContent cardsCounter;
	public PetTextContent levelCounter;
	/// <summary>Seconds Init takes to fill the bar when it animates.</summary>
	public float fillDuration = 0.75f;

	private Queue<BarAnimation> animations = new Queue<BarAnimation>();
	private BarAnimation current;

	/// <summary>
	/// One run of the bar from one card count to another, out of a needed count, over a duration.
	/// The message, when given, is shown instead of the counter; onAnimationOver runs at the end.
	/// </summary>
	public class BarAnimation
	{
		public int from;
		public int to;
		public int needed;
		public float duration;
		public Action onAnimationOver;
		public string message;
		public float time;

		public BarAnimation(int from, int to, int needed, float duration, Action onAnimationOver = null, string message = null)
		{
			this.from = from;
			this.to = to;
			this.needed = needed;
			this.duration = duration;
			this.onAnimationOver = onAnimationOver;
			this.message = message;
		}
	}

	/// <summary>
	/// Shows the level and the cards. A bar inside a window (CardShopWindow, GiftWindow) has its
	/// Animator driven by that window; otherwise the bar plays its own "show". With animate set
	/// the bar fills from previousCards up to cards, else it is set at once.
	/// </summary>
	public void Init(int cards, int cardsNeeded, int level, bool animatorDrivenByWindow, bool animate = false, int previousCards = 0)
	{
		HardStopAnimations();
		levelCounter.text = _.lockit.Get("level_bar_level", _.language, level);
		Animator animator = GetComponent<Animator>();
		if (!animatorDrivenByWindow && animator != null && animator.enabled)
			animator.SetTrigger("show");
		if (animate && previousCards != cards)
		{
			setProgressBar(previousCards, cardsNeeded);
			Animate(new BarAnimation(previousCards, cards, cardsNeeded, fillDuration));
		}
		else
		{
			setProgressBar(cards, cardsNeeded);
		}
	}

	public void setProgressBar(int cards, int cardsNeeded)
	{
		ShowProgress(cards, cardsNeeded, null);
	}

	/// <summary>
	/// Stops and empties the bar, for reuse with another item.
	/// </summary>
	public void Clear()
	{
		HardStopAnimations();
		SetFill(0f);
		cardsCounter.text = string.Empty;
		levelCounter.text = string.Empty;
	}

	/// <summary>
	/// Drops the running and queued animations where they are, without their callbacks.
	/// </summary>
	public void HardStopAnimations()
	{
		current = null;
		animations.Clear();
	}

	/// <summary>
	/// Runs first, then next (if any) once first is over; replaces whatever was running.
	/// </summary>
	public void Animate(BarAnimation first, BarAnimation next = null)
	{
		HardStopAnimations();
		animations.Enqueue(first);
		if (next != null)
			animations.Enqueue(next);
		current = animations.Dequeue();
		ShowProgress(current.from, current.needed, current.message);
	}

	void Update()
	{
		if (current == null)
			return;
		BarAnimation running = current;
		running.time += Time.deltaTime;
		float t = running.duration > 0 ? Mathf.Clamp01(running.time / running.duration) : 1f;
		int cards = Mathf.RoundToInt(Mathf.Lerp(running.from, running.to, t));
		float progress = Mathf.Lerp(running.from, running.to, t);
		ShowProgress(cards, running.needed, running.message, progress);
		if (t < 1f)
			return;
		current = animations.Count > 0 ? animations.Dequeue() : null;
		if (running.onAnimationOver != null)
			running.onAnimationOver();
	}

	private void ShowProgress(int cards, int cardsNeeded, string message, float exactCards = -1f)
	{
		if (exactCards < 0)
			exactCards = cards;
		bool maxLevel = cardsNeeded <= 0;
		SetFill(maxLevel ? 1f : Mathf.Clamp01(exactCards / cardsNeeded));
		if (message != null)
			cardsCounter.text = message;
		else if (maxLevel)
			cardsCounter.text = _.lockit.Get("max_level", _.language);
		else
			cardsCounter.text = string.Format("{0}/{1}", cards, cardsNeeded);
	}

	private void SetFill(float progress)
	{
		if (fill == null)
			return;
		fill.rightAnchor.relative = progress;
		fill.Revalidate();
	}
}
