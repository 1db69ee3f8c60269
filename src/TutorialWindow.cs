/*
 * Fills a tutorial panel with title, description and button text, and moves its container to one
 * of two fixed vertical positions.
 */
using UnityEngine;
using Chui;

public class TutorialWindow : MonoBehaviour
{
	public GameObject container;
	public PetTextContent title;
	public PetTextContent description;
	public PetButton button;

	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void Init (string title,string desc, string btn)
	{
		this.title.text = title;
		this.description.text = desc;
		// The button is optional; without one the button text is ignored.
		if (button != null)
		{
			button.SetText(btn);
		}
	}

	public void SetHigh ()
	{
		SetOffset(850f);
	}

	public void SetLow ()
	{
		SetOffset(-700f);
	}

	private void SetOffset (float y)
	{
		container.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(new Vector3(0,y,0));
	}
}
