using System;
using UnityEngine;
using Chui;

public class WindowLogin : MonoBehaviour
{
  /// <summary>
  /// PlayerPrefs key that stores the account name between sessions.
  /// </summary>
  const string PlayerId = "PlayerId";

  public TextContent ipLabel;
  public GameObject customButton;
  public GameObject normalButton;
  public TextContent account;
  public GameObject localButton;
  public GameObject devButton;
  public GameObject hockeyButton;
  public GameObject minelixButton;
  /// <summary>
  /// The backend button currently marked as selected, and its label before marking, so the next
  /// selection can restore that label.
  /// </summary>
  GameObject savedButton;
  string savedText;

  public TextContent language;

  void Start()
  {
    _.windowManager.DisposeThrobberAndEnableInput();

    // Both fields fall back to fixed defaults when nothing has been saved yet.
    account.text = PlayerPrefs.GetString(PlayerId, "Player");
    ipLabel.text = PlayerPrefs.GetString("LocalIp", "10.6.2.126");

    // Login only happens inside the bundle callback, so locale and bundles are set before Login
    // runs and the window closes.
    customButton.GetComponent<PetButton>().OnClicked.Set(
      delegate(TouchInfo ti) {
        // Save player id and local ip
        PlayerPrefs.SetString(PlayerId, account.text);
        PlayerPrefs.SetString("LocalIp", ipLabel.text);

        // Logout from Facebook since it handles a second login as a return from a stale login
        if (_.fb.IsLoggedIn)
        {
          _.fb.Logout();
        }

        // Save name. It is read in the next scene to be displayed.
        PlayerPrefs.SetString("PlayerName", account.text);

        // Get bundles for the given device platform and then setup remaining globals, login and switch windows
        string platform = "android";
        // Any platform other than iPhone, including the editor, requests the Android bundles.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
          platform = "ios";
        }

        _.endpoints.GetLocaleAndBundles(platform, delegate(LocaleAndBundles localeAndBundles)
        {
          _.lockit = localeAndBundles.locale;
          _.bundles = localeAndBundles.bundles;

          _.initializer.Login(account.text, null);
          _.windowManager.CloseWindow(this.gameObject);
          _.windowManager.cloudTransition.ShowClouds();
        });

        return true;
      });
    Debug.Log("Device identifier: " + SystemInfo.deviceUniqueIdentifier);

    // This path skips saving the account and fetching bundles, and goes straight to LogToGame.
    normalButton.GetComponent<PetButton>().OnClicked.Set(
      delegate(TouchInfo ti) {
        _.windowManager.CloseWindow(this.gameObject);
        _.initializer.LogToGame();
        _.windowManager.cloudTransition.ShowClouds();
        return true;
      });

    localButton.GetComponent<PetButton>().OnClicked.Set(
      delegate(TouchInfo ti) {
        setButton(localButton);
        // This runs after setButton, so the typed IP replaces the URL that setButton took from the
        // button's ServerId.
        _.HttpsBackendUrl = ipLabel.text;
        PlayerPrefs.SetString("LocalIp", ipLabel.text);
        return true;
      });

    devButton.GetComponent<PetButton>().OnClicked.Set(GetOnBackendButtonClicked(devButton));
    hockeyButton.GetComponent<PetButton>().OnClicked.Set(GetOnBackendButtonClicked(hockeyButton));
    minelixButton.GetComponent<PetButton>().OnClicked.Set(GetOnBackendButtonClicked(minelixButton));

    // Marks dev as the starting selection, which also sets its backend URL before any click.
    setButton(devButton); // Able to set a default for auto selection here

    _.windowManager.cloudTransition.HideClouds();
  }

  /// <summary>
  /// Each returned handler captures its own button, so one factory serves every fixed-backend
  /// button.
  /// </summary>
  Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate GetOnBackendButtonClicked(GameObject button)
  {
    return delegate(TouchInfo ti)
      {
        setButton(button);
        return true;
      };
  }

  /// <summary>
  /// Restores the previous button's plain label, remembers the new one's, and shows it wrapped, so
  /// a label such as Dev appears as &gt;Dev&lt;.
  /// </summary>
  void setButton(GameObject button)
  {
    if (savedButton != null)
      savedButton.GetComponent<PetButton>().SetText(savedText);

    savedText = button.GetComponent<PetButton>().text;
    button.GetComponent<PetButton>().SetText(">" + button.GetComponent<PetButton>().text + "<");

    savedButton = button;
    // The backend URL always follows the last selected button's ServerId.
    _.HttpsBackendUrl = button.GetComponent<ServerId>().id;
  }

  void Update()
  {

  }
}
