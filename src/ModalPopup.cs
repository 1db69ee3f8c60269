/*
 * Sets up a popup's text, optional title and action button, which runs a given callback or else
 * closes the popup through the window manager.
 */
using UnityEngine;
using Chui;

public class ModalPopup : MonoBehaviour {
  public GameObject actionButton;
  public GameObject content;
  public GameObject title;

  public void Init(string content, System.Action actionButtonCb = null, string title = null) {
    this.content.GetComponent<Chui.TextContent>().text = content;
    actionButton.GetComponent<PetButton>().OnClicked.Set((Chui.TouchInfo ti) => {
      // With no callback the button closes this popup; a supplied callback runs instead, and the
      // popup stays open.
      if(actionButtonCb == null) {
        @_.windowManager.CloseWindow(this);
      } else {
        actionButtonCb();
      }
      return true;
    });
    // A null or empty title leaves the current title text unchanged.
    if (!string.IsNullOrEmpty(title) && title != null) {
      this.title.GetComponent<Chui.TextContent>().text = title;
    }
  }
  public void MoveBeforeClouds() {
    // Keeps x and y but sets z to the cloud transition's clouds z minus 1.
    gameObject.GetComponent<Chui.AnchoredWidget>().SetWorldPosition(
      gameObject.transform.position.getWithZ(
        @_.windowManager.cloudTransition.getCloudsPosition().z - 1f
      )
    );
  }
}
