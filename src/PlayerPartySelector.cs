/*
 * Shows party friends as rows, where each row's button sends the pet to that friend. Sending
 * notifies an open minigame tutorial, updates the party achievement, closes this window, and plays
 * the balloon animation and sound. It then blocks touch and hands the friend id and cash reward to
 * the minigame window's party transition. playersToShow must be set before InflateWithFriends.
 */
using UnityEngine;
using System.Collections.Generic;
using Chui;

public class PlayerPartySelector : MonoBehaviour
{
	public UnityEngine.GameObject rowPrefab;
	public UnityEngine.GameObject container;

	public Button closeButton;

	public List<PartyFriend> playersToShow;

	public List<PlayerPartyInfo> playerToParty;

	private float moneyToShow;


	/// <summary>
	/// The close listener is only attached when a close button is assigned.
	/// </summary>
	public void Start ()
	{
		if (closeButton != null) {
			closeButton.SetClickListener ((TouchInfo click) => {
				@_.windowManager.CloseWindow (this);
			});
		}
	}

	/// <summary>
	/// The tutorial is notified and the money recorded for every call, even when no friend id is
	/// given.
	/// </summary>
	private void SendForParty (int selectedPlayerId, int money)
	{
		var minigameTutorial = @_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameTutorial> ();
		if (minigameTutorial != null) {
			minigameTutorial.OnPartyStarted ();
		}
		moneyToShow = money;
		// An id of -1 means no friend, so nothing past the money assignment runs.
		if (selectedPlayerId != -1) {
			CheckAchievement ();
			@_.windowManager.CloseWindow (this);
			@_.petInstance.GetComponent<Animator> ().SetBool ("BalloonsReady", false);
			@_.petInstance.GetComponent<Animator> ().SetTrigger ("Balloons");
			@_.audioManager.playAudio ("Baloon_fly_away", false, 1);

			@_.audioManager.playTrack ("", 1);
			// Touch is blocked here; it is not re-enabled anywhere in this class.
			@_.BlockTouch ();
			@_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow> ().AnimateTransitionToParty (selectedPlayerId, moneyToShow);

		}
	}

	/// <summary>
	/// On Android the achievement is incremented by one. Elsewhere the stored PlayerPrefs count
	/// times ten is sent as progress, e.g. a stored 3 reports 30.
	/// </summary>
	private void CheckAchievement() {
		if (Application.platform == RuntimePlatform.Android) {
			SocialServisesHelper.IncrementAchievement (SocialServisesHelper.achievement_party_lover, 1);
		} else {
			var currentProgress = PlayerPrefs.GetInt (SocialServisesHelper.achievement_party_lover, 0);
			SocialServisesHelper.ProgressAchievement (SocialServisesHelper.achievement_party_lover, currentProgress * 10);
		}
	}

	private void OpenPartyWindow() {
		var partyWindow = @_.windowManager.OpenWindow (@_.WindowsCatalogue.partyWindow);
		partyWindow.GetComponent<PartyWindow> ().Init (GetSelected (), moneyToShow);
	}

	/// <summary>
	/// Relies on InflateWithFriends having run, which always creates at least one row.
	/// </summary>
	public GameObject getFirstButtonToParty() {
		return playerToParty [0].sendForPartyButton.gameObject;
	}


	public void InflateWithFriends() 
	{
		playerToParty = new List<PlayerPartyInfo> ();
		if (playersToShow.Count == 0) {
			// An empty list gets a placeholder friend, so there is always at least one row. This
			// adds to the list object the selector was given.
			playersToShow.Add(TutorialRespones.GetPartyFriend ());
		}
		for (int i = 0; i < playersToShow.Count; i++) {
			var row = GameObject.Instantiate(rowPrefab);

			playerToParty.Add (row.GetComponent<PlayerPartyInfo>());
			playerToParty [i].Initialize (playersToShow [i]);

			playerToParty [i].transform.SetParent (container.transform);
			playerToParty [i].transform.localScale = Vector3.one;
			playerToParty [i].GetComponent<AnchoredWidget> ().SetLocalPosition (Vector3.zero);
			playerToParty [i].Selected = false;

			// Id and reward are copied into locals so each row's closure keeps its own friend's
			// values.
			var playerId = playersToShow [i].id;
			var moneyReward = playersToShow [i].cashReward;
			playerToParty [i].AddButtonAction (() => SendForParty (playerId, moneyReward));
		}

		// A lone row is preselected.
		if (playerToParty.Count == 1) {
			playerToParty [0].Selected = true;
		}

		container.GetComponent<PackLayout> ().Revalidate();
	}

	private void ClearSelection () {
		for (int i = 0; i < playerToParty.Count; i++) {
			playerToParty [i].Selected = false;
		}
	}

	/// <summary>
	/// Returns the id of the first selected row, or -1 when none is selected; rows and
	/// playersToShow share indices.
	/// </summary>
	private int GetSelected () {
		for (int i = 0; i < playerToParty.Count; i++) {
			if (playerToParty [i].Selected) {
				return playersToShow [i].id;
			}
		}
		return -1;
	}
}
