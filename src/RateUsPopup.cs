using UnityEngine;

/// <summary>
/// The rate-us popup (catalogue slot rateUsPopup). Rating opens the store page and marks the game
/// rated, which Player.IsGameRated reads, so the popup is not offered again; either button closes
/// it and gives the closet, when open, back the controls it hid for the popup.
/// </summary>
public class RateUsPopup : MonoBehaviour
{
    public PetButton rateButton;
    public PetButton laterButton;

    void Start()
    {
        rateButton.OnClicked.Set(ti =>
        {
            PlayerPrefs.SetInt("GameRated", 1);
            Application.OpenURL(_.AppLink);
            Close();
            return true;
        });
        laterButton.OnClicked.Set(ti =>
        {
            Close();
            return true;
        });
    }

    void Close()
    {
        _.windowManager.CloseWindow(gameObject);
        GameObject closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow);
        if (closet != null)
        {
            closet.GetComponent<Closet>().SetGUI(true);
        }
    }
}
