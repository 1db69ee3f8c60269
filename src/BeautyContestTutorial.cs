/*
 * Component holding one PetButton reference, exposed as closeButton.
 */
using UnityEngine;
using Chui;

public class BeautyContestTutorial : MonoBehaviour {
	public PetButton closeButton;
}
