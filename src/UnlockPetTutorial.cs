/*
 * Shows a tutorial hand pointing at the unlock button when the component starts; OnUnlock removes
 * the hand and reports tutorial step 3 to the server.
 */
using UnityEngine;

public class UnlockPetTutorial : MonoBehaviour {
	public GameObject hand;
	public GameObject unlockButton;
	private GameObject handInstance;

	void Start () {
		ShowUnlock();
	}

	void ShowUnlock() {
		ShowHand();
		TutorialHand tutorialHand = handInstance.GetComponent<TutorialHand>();
		tutorialHand.ShowTopRight(unlockButton);
	}

	public void ShowHand() {
		if(handInstance == null) {
			handInstance = Instantiate(hand);
		}
	}

	public void HideHand() {
		if(handInstance != null) {
			Destroy(handInstance);
			// Clearing the field lets ShowHand create a new hand later.
			handInstance = null;
		}
	}

	public void OnUnlock() {
		HideHand();
		@_.endpoints.SendTutorialStep(3, "Unlock clicked", "UnlockPetTutorial", @_.tutorialVersion);
	}


	void Update () {
	
	}

}
