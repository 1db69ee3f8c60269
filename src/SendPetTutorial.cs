/*
 * Runs the start of the beauty contest tutorial over a blende window that highlights widgets and
 * shows pointing hands. With zero energy it first highlights the energy bar and explains it in a
 * tutorial window; confirming moves to the ShowShop step and retargets the highlight and hand to
 * the shop button. Otherwise it goes straight to ShowShop.
 */
using UnityEngine;

public class SendPetTutorial : MonoBehaviour {
	public GameObject energyBar;
	public GameObject shopButton;

	public enum BcTutorial {
		None,
		ShowEnergy,
		ShowShop,
		ShowBcButton,
		ChooseContest,
		ShowSendButton
	}

	GameObject blende;

	/// <summary>
	/// Opens the blende only once and reuses it afterwards.
	/// </summary>
	void ShowBlende() {
		if (blende == null) {
			blende = _.windowManager.OpenWindow(_.WindowsCatalogue.blende);
		}
	}

	public void StartTutorial() {
		if (_.player.Energy == 0f) {
			_.ChangeBcStep(BcTutorial.ShowEnergy);
			ShowBlende();
			blende.GetComponent<TutorialGui>().Highlight(energyBar);
			blende.GetComponent<TutorialGui>().ShowHandLeftPoint(energyBar.transform.FindChild("bg_spin").gameObject);
            var tw = _.windowManager.OpenWindow (_.WindowsCatalogue.tutorialWindow2).GetComponent<TutorialWindow> ();
            tw.Init (_.lockit.Get ("tutorial_energy_header", _.language), _.lockit.Get ("tutorial_energy_body", _.language), _.lockit.Get ("ok_button", _.language));
            tw.button.OnClicked.Set ((ti) => {
                _.ChangeBcStep(BcTutorial.ShowShop);
				_.windowManager.CloseWindow (tw.gameObject);
                // Hands and earlier highlights are cleared before the shop button is highlighted.
                blende.GetComponent<TutorialGui>().HideHands();
                blende.GetComponent<TutorialGui>().RestoreWidgets();
                blende.GetComponent<TutorialGui>().Highlight(shopButton);
                blende.GetComponent<TutorialGui>().ShowHandRightPoint(shopButton);
                return true;
            });
		} else {
            _.ChangeBcStep(BcTutorial.ShowShop);
            ShowBlende();
            blende.GetComponent<TutorialGui>().Highlight(shopButton);
            blende.GetComponent<TutorialGui>().ShowHandRightPoint(shopButton);
		}
	}

	void Start () {
		
	}
	
	void Update () {
	}
}
