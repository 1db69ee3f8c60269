/*
 * Writes the player's stars and soft currency into their labels using the localized number format.
 */
using UnityEngine;

public class SCBarContainer : MonoBehaviour {
	public PetTextContent starLabel;
	public PetTextContent softCurrencyLabel;
	public PetTextContent softCurrencyTimeLabel;
	
	public GameObject starIcon;
	public Button addButton;

	public void FillWithData() {
		starLabel.text = _.lockit.Get("number", _.language, _.player.playerData.stars);
		softCurrencyLabel.text = _.lockit.Get("number", _.language, _.player.playerData.SoftCurrency);
	}
}
