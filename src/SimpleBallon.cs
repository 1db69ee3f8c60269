/*
 * A speech bubble that shows either a localized message alone or a text with one action button,
 * clearing the other layout first.
 */
using System;
using UnityEngine;

public class SimpleBallon : MonoBehaviour
{
    public PetTextContent mainText;
    public Chui.AnchoredWidget beak;
    public Chui.AnchoredWidget mainbody;

    public PetTextContent textWhenButton;
    public PetButton button;

    public void SetText(string data)
    {
        DeactiveAllContent();

        mainText.gameObject.SetActive(true);
        // data is passed as an argument to the closet_i_will_be_back localized string.
        mainText.text = @_.lockit.Get("closet_i_will_be_back", @_.language, data);
            


    }

    public void SetTextAndButton(string data, string buttonLabel, Action buttonAction)
    {
        DeactiveAllContent();

        textWhenButton.gameObject.SetActive(true);
        button.gameObject.SetActive(true);
        // Wraps buttonAction in a handler that returns true after calling it.
        button.OnClicked.Set(delegate
        {
            buttonAction();
            return true;
        });
        button.SetText(buttonLabel);
        textWhenButton.text = data;
    }
    

    void DeactiveAllContent()
    {
        mainText.gameObject.SetActive(false);
        button.gameObject.SetActive(false);
        textWhenButton.gameObject.SetActive(false);
    }


}
