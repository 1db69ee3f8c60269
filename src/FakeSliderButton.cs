using System;
using UnityEngine;
using Chui;

/// <summary>
/// On/off switch drawn as a slider (settings, check boxes). SetState only shows a state; a tap
/// flips it and runs the on or the off action given to AddAction.
/// </summary>
public class FakeSliderButton : MonoBehaviour
{
	/// <summary>Shown while on; offState while off.</summary>
	public GameObject onState;
	public GameObject offState;
	public bool state;

	private Action onAction;
	private Action offAction;

	void Awake()
	{
		Util.GetEventHandlers(gameObject).onClicked.Add(delegate(TouchInfo ti)
		{
			SetState(!state);
			if (state && onAction != null)
				onAction();
			else if (!state && offAction != null)
				offAction();
			return true;
		});
	}

	public void SetState(bool on)
	{
		state = on;
		if (onState != null)
			onState.SetActive(on);
		if (offState != null)
			offState.SetActive(!on);
	}

	/// <summary>
	/// Replaces the actions, so a row reused for other data (MultiFriendSelector) keeps one pair.
	/// </summary>
	public void AddAction(Action on, Action off)
	{
		onAction = on;
		offAction = off;
	}
}
