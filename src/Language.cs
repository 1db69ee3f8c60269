/*
 * Keeps the language code in PlayerPrefs under "language" and mirrors it in the lang text. It
 * defaults to "en" on the first run and switches to "pl" or "en" when the matching button is
 * clicked.
 */
using Chui;
using UnityEngine;

public class Language : MonoBehaviour {
    public TextContent lang;

    public Button pl;
    public Button en;

    // Use this for initialization
    void Start () {
        if(PlayerPrefs.HasKey("language")) {
            lang.text = PlayerPrefs.GetString("language");
        } else {
            lang.text = "en";
            PlayerPrefs.SetString("language", "en");
        }

        pl.SetClickListener(delegate(TouchInfo ti) {
            lang.text = "pl";
            PlayerPrefs.SetString("language", "pl");
        });

        en.SetClickListener(delegate(TouchInfo ti) {
            lang.text = "en";
            PlayerPrefs.SetString("language", "en");
        });
    }

    // Update is called once per frame
    void Update () {
    }
}
