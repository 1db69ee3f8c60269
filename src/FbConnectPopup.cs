/*
 * Init fills the "[value]" placeholder in three reward labels with localized numbers from the
 * global settings. It then wires the cancel, connect and SMS invite buttons and sends a stat.
 * Cancel closes at once and then runs the optional callback. Connect closes and runs the callback
 * only when ConnectAccount calls back.
 */
using Chui;
using UnityEngine;

public class FbConnectPopup : MonoBehaviour {
	public PetButton connectButton;
	public PetButton cancelButton;
	public PetButton inviteSMS;

	public Texture2D shareTexture;

	public PetTextContent energyLabel;
	public PetTextContent startLabel;
	public PetTextContent coinLabel;

	public void Init(System.Action callback) {
		// Replace works on the label's current text, so a repeated Init finds no placeholder left
		// to fill.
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
				// Closing and the callback wait for this completion action rather than running on
				// the click.
				_.fb.ConnectAccount(()=>{
					_.windowManager.CloseWindow(this.gameObject);
					if(callback != null) {
						callback();
					}
				});
				return true; 
			});
		// The SMS invite leaves the popup open.
		inviteSMS.OnClicked.Set((TouchInfo ti) => {
			_.endpoints.SendStat("inviteOtherFbConnectPopup");
			_.Android.SendInvite();
			return true;
		});
		_.endpoints.SendStat("fbConnectPopup");
	}

	void Update() {
	}
}
