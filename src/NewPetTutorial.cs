/*
 * Guides the player to the shop after a new pet unlocks by placing a tutorial hand over the shop
 * button. The explanatory window appears only the first time, tracked by a PlayerPrefs flag; later
 * starts show the hand directly. HideHand removes the hand and stops its pending coroutine.
 */
using UnityEngine;
using System.Collections;

public class NewPetTutorial : MonoBehaviour {
	public GameObject hand;
	public GameObject shopButton;

	private GameObject handInstance;

	private IEnumerator coroutine;

	void Start () {
			// The flag is saved before the window opens, so the window appears only once even if
			// it is never confirmed.
			int popupShown = PlayerPrefs.GetInt("UnlockPopupShowed", 0);

			if (popupShown == 0) {
				PlayerPrefs.SetInt("UnlockPopupShowed", 1);
				var tw = _.windowManager.OpenWindow (_.WindowsCatalogue.tutorialWindow2).GetComponent<TutorialWindow> ();
				tw.Init (_.lockit.Get ("tutorial_newpet_header", _.language), _.lockit.Get ("tutorial_newpet_body", _.language), _.lockit.Get ("ok_button", _.language));
				tw.button.OnClicked.Set ((ti) => {
					ShowHand ();
					_.windowManager.CloseWindow (tw.gameObject);
					return true;
				});
			}else{
				ShowHand();
			}
	}

	public void ShowHand() {
		// The guard keeps a single hand and sends tutorial step 1 only when that hand is created.
		if (handInstance == null) {
			handInstance = Instantiate(hand);
			coroutine = HandTimeout();
			StartCoroutine(coroutine);
			_.endpoints.SendTutorialStep (1, "Show hand in mini game", "UnlockPetTutorial", _.tutorialVersion);
		}
	}

	public void OnClosetOpen() {
	  _.endpoints.SendTutorialStep (2, "Closet opened", "UnlockPetTutorial", _.tutorialVersion);
	}

	IEnumerator HandTimeout() {
		// Waits one frame after Instantiate before pointing the hand.
		yield return null;
		TutorialHand tutorialHand = handInstance.GetComponent<TutorialHand>();
		tutorialHand.ShowRightPoint(shopButton);
	}

	public void HideHand() {
		Destroy(handInstance);
		handInstance = null;
		if (coroutine != null) {
			StopCoroutine(coroutine);
			coroutine = null;
		}
	}

	void Update () { 
	}
}
