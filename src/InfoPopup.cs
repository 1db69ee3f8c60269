using UnityEngine;
using Chui;

/// <summary>
/// Fields only; callers fill the texts and set the button handlers.
/// </summary>
public class InfoPopup : MonoBehaviour {

	public TextContent title;
	public TextContent content;
	public PetButton actionButton;
    public PetButton quitButton;
	
	// Update is called once per frame
	void Update () {
	
	}
}
