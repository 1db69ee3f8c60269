/*
 * Two-button popup: Init sets its text, then wires the action and cancel buttons.
 */
using Chui;
using System;
using UnityEngine;

public class Modal2Popup: MonoBehaviour
{
	public GameObject actionButton;
	public GameObject cancelButton;
	public GameObject content; 

	public void Init(string content, Action actionButtonCb = null, Action cancelCb = null)
	{
		this.content.GetComponent<Chui.TextContent>().text = content;

		actionButton.GetComponent<PetButton>().OnClicked.Set ((Chui.TouchInfo ti) => {
			// Without a callback the action button closes the popup; with one it only runs the
			// callback, which must close the popup itself.
			if(actionButtonCb == null) {
				_.windowManager.CloseWindow(this);
			}else{
				actionButtonCb();
			}
			return true;
		});
		
		cancelButton.GetComponent<PetButton>().OnClicked.Set ((Chui.TouchInfo ti) => {
			_.windowManager.CloseWindow(this);

			if(cancelCb != null)
				cancelCb();
			return true;
		});
	}
}
