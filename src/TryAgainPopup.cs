using UnityEngine;
using Chui;

public class TryAgainPopup : MonoBehaviour
{
	public PetButton quitButton;
	public PetButton tryAgainButton;
	public TextContent content;
    bool wasQuitSet = false;
	// Use this for initialization
	void Awake ()
	{
		// As in the shop, an earlier custom quit action is left unchanged.
		if (!wasQuitSet)
		{
			quitButton.OnClicked.Set((TouchInfo ti) =>
				{
				    _.windowManager.CloseWindow(gameObject);
					return true;
                
				});
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
