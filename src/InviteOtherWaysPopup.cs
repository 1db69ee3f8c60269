/*
 * Popup whose close button closes it and whose invite button logs a stat and calls the Android
 * invite.
 */
using UnityEngine;

public class InviteOtherWaysPopup : MonoBehaviour {
	public PetButton quitButton;
	public PetButton inviteButton;

	// Use this for initialization
	void Start () {
		quitButton.OnClicked.Set(ti =>
			{
				_.windowManager.CloseWindow(this);
				return true;
			});
		inviteButton.OnClicked.Set(ti =>
			{
				 _.endpoints.SendStat("inviteOtherFbConnectPopup");
				_.Android.SendInvite();
				return true;
			});
	}
}
