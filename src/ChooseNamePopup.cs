/*
 * Lets the player enter a name. The label is prefilled and the on-screen keyboard opened.
 * Accepting sends the name to the endpoints, stores it locally, closes the popup and tells an open
 * mini-game tutorial.
 */
using UnityEngine;
using Chui;

public class ChooseNamePopup : MonoBehaviour
{
    public PetButton acceptButton;
    public TextContent label;

    void Start()
    {
        // The prefill order is: the name from _.fb's callback when logged in, else the saved
        // player name, else the PlayerPrefs value, which defaults to "Player". That callback may
        // arrive after the keyboard has opened.
        if (_.fb.IsLoggedIn)
        {
            _.fb.GetName(delegate(string name)
                         {
                label.text = name;
            });
        }
        else if (!string.IsNullOrEmpty(_.player.playerData.name))
        {
            label.text = _.player.playerData.name;
        }
        else
        {
            label.text = PlayerPrefs.GetString("PlayerName", "Player");
        }

        label.GetComponent<KeyboardInput>().Open();
        acceptButton.OnClicked.Set(delegate(Chui.TouchInfo ti)
        {
            _.endpoints.ChooseName(label.text);
            _.windowManager.CloseWindow(gameObject);
            _.player.playerData.name = label.text;
            GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);

            if (miniGameWindow != null)
            {
                MiniGameTutorial miniGameTutorial = miniGameWindow.GetComponent<MiniGameTutorial>();

                if (miniGameTutorial != null)
                {
                    miniGameTutorial.OnNameChosen();
                }
            }
            return true;
        });
    }

}
