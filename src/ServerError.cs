/*
 * Builds a GameError titled "Server Error" and logs the message. Once the player has data and has
 * finished the tutorial, it runs onError, or, if there is none, opens a modal popup whose action
 * reloads the game; otherwise nothing more happens.
 */
using UnityEngine;
 
public class ServerError : GameError {
	static System.Action app;
	public ServerError(string message, System.Action onError = null) : base ("Server Error", message) {
		Debug.LogError (message+" "+(onError == null));
		if (_.player != null &&_.player.playerData != null && _.player.TutorialFinished) {
			if (onError == null)
			{
				GameObject window = _.windowManager.OpenWindow (_.WindowsCatalogue.modalPopup);
				ModalPopup modalPopup = window.GetComponent<ModalPopup> ();
				modalPopup.Init ( _.lockit.Get("server_error", _.language), ()=> {
					_.ReloadGame ();
				});
			}
			else
			{
				onError();
			}
		}
	}
}
