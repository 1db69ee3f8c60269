using Chui;
using UnityEngine;

/// <summary>
/// Holds the references only; nothing is wired up here.
/// </summary>
public class FBModalPopup : MonoBehaviour {
    public PetButton connect;
    public PetButton noFacebook;
    public Chui.TextContent content;

    void Start() {
    }
    // Update is called once per frame
    void Update() {
    }
}
