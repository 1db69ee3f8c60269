/*
 * Configures the bottom bar shown before a beauty contest in one of three modes: unlocking a pet,
 * sending to a contest, or going back from the shop. Each mode toggles the big star, text balloon,
 * main button and back button, and the unlock and shop modes bind click handlers that look up the
 * open closet window when clicked.
 */
using UnityEngine;
using Chui;

public class BefeoreBCBottom : MonoBehaviour {

    public GameObject bigStar;
    public GameObject textBalloon;
    public PetButton button;

    public GameObject backButton;



    public void SetForUnlock(bool active)
    {
        button.SetText(_.lockit.Get("closet_pet_unlock"));
        button.SetDisabled(!active);
        bigStar.SetActive(false);
        textBalloon.SetActive(!active);

        // The closet is resolved when the button is clicked, not when the mode is set, and nothing
        // happens to the pet when no element is selected.
        button.OnClicked.Set((click) =>
        {
            Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
            ItemScrollElement currentPet = closet.getSelectedElement();
            if (currentPet != null)
                currentPet.OnPetUnlock();
            return true;
        });
    }

    public void SetForBC(bool withStar)
    {
        this.bigStar.SetActive(withStar);
        this.button.gameObject.SetActive(true);
        this.backButton.SetActive(false);
        this.textBalloon.SetActive(false);
        this.button.SetDisabled(false);
        this.button.SetText(_.lockit.Get("send"));
    }

    public void SetForShop(bool withStar)
    {
        this.bigStar.SetActive(withStar);
        this.button.gameObject.SetActive(false);
        this.textBalloon.SetActive(false);
        this.backButton.SetActive(true);
        this.backButton.GetComponentInChildren<PetTextContent>().text = _.lockit.Get("wardrobe_back_button");
        this.backButton.GetEventHandlers().onClicked.Set((click) => {
            Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
            closet.SwitchBottoms(true, false);
            
            //set the pet back to it's original state
            if (closet.getCurrentPetName() != _.player.Pet)
                closet.SetPet(_.player.Pet, false);

            return true;
        });
    }
}
