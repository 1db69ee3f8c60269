using UnityEngine;
using Chui;

/// <summary>
/// The game's button: a label, a look for the normal and the disabled state, and OnClicked
/// handlers that a tap on the button runs unless it is disabled.
/// </summary>
public class PetButton : MonoBehaviour
{
	public PetTextContent label;
	/// <summary>Shown while enabled; a window may swap it for another style (SettingsWindow).</summary>
	public GameObject normal;
	/// <summary>Shown while disabled, when set; otherwise normal stays shown.</summary>
	public GameObject disabled;
	public string text;
	public bool isDisabled;

	/// <summary>
	/// Each button has its own handlers, ready at once after AddComponent or Instantiate.
	/// </summary>
	[System.NonSerialized]
	public Chui.EventHandler<TouchInfo> OnClicked = new Chui.EventHandler<TouchInfo>();
	private GameObject shownNormal;

	void Awake()
	{
		if (string.IsNullOrEmpty(text) && label != null)
			text = label.text;
		// A tap on the button's object reaches OnClicked; a disabled button swallows it.
		Util.GetEventHandlers(gameObject).onClicked.Add(delegate(TouchInfo ti)
		{
			if (isDisabled)
				return true;
			return OnClicked.Invoke(ti);
		});
		shownNormal = normal;
	}

	public void SetText(string newText)
	{
		text = newText;
		if (label != null)
			label.text = newText;
	}

	public void SetDisabled(bool disable)
	{
		isDisabled = disable;
		Revalidate();
	}

	/// <summary>
	/// Shows the label and the look that match text, isDisabled and normal.
	/// </summary>
	public void Revalidate()
	{
		if (label != null && label.text != text)
			label.text = text;
		if (shownNormal != null && shownNormal != normal)
			shownNormal.SetActive(false);
		shownNormal = normal;
		bool showDisabled = isDisabled && disabled != null;
		if (normal != null)
			normal.SetActive(!showDisabled);
		if (disabled != null)
			disabled.SetActive(showDisabled);
	}
}
