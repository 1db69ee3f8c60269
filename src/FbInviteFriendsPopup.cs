/*
 * Fills the "[value]" placeholder in three reward labels and wires cancel and connect. It sends
 * the same stats as the connect popup. Cancel closes at once and runs the optional callback.
 * Connect does so only after ConnectAccount completes.
 */
using Chui;
using UnityEngine;

public class FbInviteFriendsPopup : MonoBehaviour 
{
	public PetButton connectButton;
	public PetButton cancelButton;

	public PetTextContent energyLabel;
	public PetTextContent startLabel;
	public PetTextContent coinLabel;

	public void Init(System.Action callback) {
		// Placeholders are replaced in the current text, so they are filled only on the first
		// Init.
		this.energyLabel.text = this.energyLabel.text.Replace("[value]", _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_energy));
		this.startLabel.text = this.startLabel.text.Replace("[value]", _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_stars));
		this.coinLabel.text = this.coinLabel.text.Replace("[value]", _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_sc));
		cancelButton.GetComponent<PetButton>().OnClicked.Set((Chui.TouchInfo ti) => {
			_.windowManager.CloseWindow(this.gameObject);
			if(callback != null) {
				callback();
			}
			return true; 
		});

		connectButton.GetComponent<PetButton>().OnClicked.Set((Chui.TouchInfo ti) => {
			_.endpoints.SendStat("fbConnectClick");
			_.fb.ConnectAccount(()=>{
				_.windowManager.CloseWindow(this.gameObject);
				if(callback != null) {
					callback();
				}
			});
			return true; 
		});

		_.endpoints.SendStat("fbConnectPopup");
	}

	void Update() {
	}

}
