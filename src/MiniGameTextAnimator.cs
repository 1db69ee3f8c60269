/*
 * Sets the countdown text, fires the Animator's countdownStart trigger, and plays the beep and
 * start sounds through @_.audioManager.
 */
using UnityEngine;

public class MiniGameTextAnimator : MonoBehaviour
{
    public PetTextContent textContent0;
    public PetTextContent textContent3;
    public PetTextContent textContent2;
    public PetTextContent textContent1;

	public void StartCountdown() {
		GetComponent<Animator> ().SetTrigger ("countdownStart");
	}

    public void SetStartText(string text)
    {
        textContent0.text = text;
    }

	public void PlayBeep() {
		@_.audioManager.playAudio("beep", false, 1);
	}
	public void PlayStart() {
		@_.audioManager.playAudio("start", false, 1);
	}
}
