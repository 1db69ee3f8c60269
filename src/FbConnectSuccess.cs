/*
 * On Start, fills three labels with localized numbers for the energy, star and coin rewards from
 * the global settings.
 */
using Chui;
using UnityEngine;

public class FbConnectSuccess : MonoBehaviour 
{
	public PetButton playButton;
	public PetButton quitButton;

	public PetTextContent energy;
	public PetTextContent stars;
	public PetTextContent sc;

	/// <summary>
	/// The labels' text is replaced outright, not filled into a placeholder.
	/// </summary>
	void Start() {
		this.energy.text = _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_energy);
		this.stars.text = _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_stars);
		this.sc.text = _.lockit.Get("number", _.language, _.gameModel.settings.global_settings.fb_connect_sc);
	}

	void Update() {
	}
}
