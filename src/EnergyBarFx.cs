/*
 * Turns two particle objects on for a fixed time: each Star method activates one and uses Invoke,
 * which finds the matching Disable method by its string name, to switch it off.
 */
using UnityEngine;

public class EnergyBarFx : MonoBehaviour {

    public GameObject mainParticles;
    public GameObject decreaseParticles;

    public void StarMainParticles() {
        mainParticles.SetActive(true);
        Invoke("DisableMainParticles", 1.5f);
    }

    public void DisableMainParticles() {
        mainParticles.SetActive(false);
    }

    public void StarDecreaseParticles() {
        decreaseParticles.SetActive(true);
        Invoke("DisableDecreaseParticles", 2.0f);
    }

    public void DisableDecreaseParticles() {
        decreaseParticles.SetActive(false);
    }
}
