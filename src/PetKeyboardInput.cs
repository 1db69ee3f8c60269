using System;
using UnityEngine;
using Chui;

/// <summary>
/// Text field over the TextContent on the same object: a tap focuses it, typing (setting Text)
/// reports an edit, and the keyboard's done key (Submit) reports the text and leaves the field.
/// </summary>
public class PetKeyboardInput : MonoBehaviour
{
	public event Action<PetKeyboardInput> onSubmit;
	public event Action<PetKeyboardInput> onEdit;
	public event Action<PetKeyboardInput> onFocus;
	public event Action<PetKeyboardInput> onDefocus;

	private bool focused;

	public string Text
	{
		get
		{
			TextContent label = GetComponent<TextContent>();
			return label != null ? label.text : string.Empty;
		}
		set
		{
			TextContent label = GetComponent<TextContent>();
			if (label != null)
				label.text = value;
			if (onEdit != null)
				onEdit(this);
		}
	}

	void Awake()
	{
		Util.GetEventHandlers(gameObject).onClicked.Add(delegate(TouchInfo ti)
		{
			Focus();
			return true;
		});
	}

	public void Focus()
	{
		if (focused)
			return;
		focused = true;
		if (onFocus != null)
			onFocus(this);
	}

	public void Submit()
	{
		if (onSubmit != null)
			onSubmit(this);
		focused = false;
		if (onDefocus != null)
			onDefocus(this);
	}
}
