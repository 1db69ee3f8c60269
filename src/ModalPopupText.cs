using UnityEngine;

/// <summary>
/// Popup with a header, a body text and an OK button that closes it.
/// </summary>
public class ModalPopupText : MonoBehaviour
{
    public PetTextContent header;
    public PetTextContent body;
    public PetButton okButton;

    public void Init(string header, string body)
    {
        this.header.text = header;
        this.body.text = body;
        okButton.OnClicked.Set(ti =>
        {
            _.windowManager.CloseWindow(this);
            return true;
        });
    }
}
