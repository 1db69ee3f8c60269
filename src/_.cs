using Chui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class _ : MonoBehaviour {

    /// <summary>
    /// Set in Awake; every static property below that reads instance throws a
    /// NullReferenceException before that.
    /// </summary>
    public static @_ instance;

    public static int apiVersion = 24;
    public static int tutorialVersion = 6;
    
	public int targetFrameRate;

	public static Service service;
	public Service _service;
	public GameObject _windowsCatalogue;
	public WindowManager _windowManager;
	public AudioManager _audioManager;
	public Pets _pets;
	public Camera _perspectiveCamera;
    public GoogleAnalyticsV3 googleAnalytics;

	public static ServerActions realEndpoints;
    public static TutorialFakeServer tutorialEndpoints;

	public static WindowManager windowManager;

	public static GameObject petPrefab;
	public static GameObject petInstance;

	public static Player player;
	public static GameModel gameModel;

	/// <summary>
	/// GetSnsLink builds its link by appending "/sns/" to this base.
	/// </summary>
	public static string HttpsBackendUrl = "https://pet-mobile.apps.example";
    public static string AppLink = "https://play.google.com/store/apps/details?id=com.example.petroulette";

    public static string authId = string.Empty;
    public static string gameId = string.Empty;

	private static Lockit localizedTextContent;

	public static Pets pets;
	public static Camera perspectiveCamera;

	public static FacebookWrapper fb;

	public static Cookies cookies;
	public static string language;

	public static Initializer initializer;
	public static AudioManager audioManager;
	public AudioSource backgroundMusic;
	public AndroidBridge androidBridge;
    public Camera tutorialPerspectiveCamera;
    public Camera tutorialOrthoCamera;
    public Camera ortho2Camera;
    public GameObject touchBlocker;
    public GameObject root;
    public GameObject fpsCounter;
    public GameObject blurQuad;
    public AnimationClip happyClip;

    public static AvatarManager avatarManager;

    public static List<LocaleAndBundles.Bundle> bundles;
    public static AssetBundleManager assetBundle;
    private static Action pendingCallback;

    public static PurchaseManager purchaseManager = new PurchaseManager();

    public static MiniGameTutorial.TutorialEnum tutorialStep = MiniGameTutorial.TutorialEnum.Start;
    public static SendPetTutorial.BcTutorial bcTutorialStep = SendPetTutorial.BcTutorial.None;

    public static int tutorialStepNr = 1;
    public static int unlockPetStep = 1;

    public static bool tutorialBeforeShop = true;
    public static ServerActions endpoints {
        get {
            if (player == null || player.playerData == null || player.TutorialFinished) {
                return realEndpoints;
            }

            if (tutorialStep == MiniGameTutorial.TutorialEnum.FinishTutorial) {
                return realEndpoints;
            }

            return tutorialEndpoints;
        }
    }

    /// <summary>
    /// When no Lockit has been assigned, each read returns a new empty Lockit that is not stored,
    /// so nothing set on it is kept.
    /// </summary>
    public static Lockit lockit {
		get {
			if (localizedTextContent != null) {
				return localizedTextContent;
			}
			return new Lockit();
		}
		set {
			localizedTextContent = value;
		}
	}

    /// <summary>
    /// Seconds left before another GetTimedGift request may be sent. It starts at 0, so the first
    /// request goes out in the same frame the gift timer runs out.
    /// </summary>
    float getGiftInterval = 0;
    void Update() {
        purchaseManager.Update();

        if(player != null && player.playerData != null && player.playerData.timedGift != null) {
            UpdateGiftTime(player.playerData.timedGift);
            // Clamped so the card countdown stops at 0 and never goes negative.
            player.playerData.secondsToNewCards = Mathf.Max(0, player.playerData.secondsToNewCards - Time.deltaTime);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            Application.CaptureScreenshot("Screenshot.png");
        }
    }

    /// <summary>
    /// Example: secondsLeft 0.01 with a deltaTime of 0.02 clamps to 0. getGiftInterval then drops
    /// from 0 to -0.02, so it is reset to 10 and a request is sent. If no reply arrives, the next
    /// request goes out after about 10 seconds of frames. A reply resets the interval to 0, so the
    /// next expiry asks again at once.
    /// </summary>
    void UpdateGiftTime(PlayerData.TimedGift tg) {
        if (!tg.hasGift) {
            tg.secondsLeft = Mathf.Max(0f, tg.secondsLeft - Time.deltaTime);
            if (tg.secondsLeft <= 0) { 
                getGiftInterval -= Time.deltaTime;
                if (getGiftInterval <= 0f) {
                    getGiftInterval = 10f;
                    endpoints.GetTimedGift(delegate (PlayerData pd) {
                        UpdatePlayerData(pd);
                        getGiftInterval = 0f;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Static fields outlive ReloadGame's scene load, so avatarManager and assetBundle are created
    /// only once. Both endpoint objects are replaced on every Awake. The endpoints must exist
    /// before RegisterId and RegisterInitStep use them.
    /// </summary>
    void Awake() {
        instance = this;
		service = _service;
		perspectiveCamera = _perspectiveCamera;

		realEndpoints = new ServerActions();
        tutorialEndpoints = new TutorialFakeServer();

        if(avatarManager == null){
			avatarManager = new AvatarManager();
		}

        if(assetBundle == null) {
            assetBundle = new AssetBundleManager();
        }

        Application.targetFrameRate = targetFrameRate;
        Debug.LogError(endpoints == null);
        language = GetLanguage();
        endpoints.RegisterId(SystemInfo.deviceUniqueIdentifier);
        SetTextureQuality();

        MATScript.Instance.InitializeMAT();
        MATScript.Instance.MeasureSession();

        windowManager = _windowManager;
        // Input stays blocked behind the throbber until something disposes it;
        // HandleUnsupportedApi shows one such path.
        windowManager.CreateThrobberAndBlockInput();

		audioManager = _audioManager;
		audioManager.playTrack("pet_ingame_music_final", 1f);

		pets = _pets;

        fb = new FacebookWrapper();

        InitializeGoogleAnalytics();

        endpoints.RegisterInitStep("GameStart");
        // Runs last, because it leads to the Initializer and the start of play.
        EnterBySocialLogin();

        fpsCounter.SetActive(false);
    }

    /// <summary>
    /// The platform login is offered only while the stored rejection count is 0. A failed login
    /// raises the count, so later launches skip the prompt. Every path still reaches
    /// CreateInitializer, whether or not login succeeds.
    /// </summary>
    void EnterBySocialLogin() {
        SocialServisesHelper.ActivatePlatform();
        int howManyTimesWeAsked = PlayerPrefs.GetInt("ask_for_social_login_rejected", 0);
        if(howManyTimesWeAsked == 0) {
            SocialServisesHelper.Login((success) => {
                if (!success) {
                    //if we're here, user rejected login
                    PlayerPrefs.SetInt("ask_for_social_login_rejected", howManyTimesWeAsked + 1);
                }

                CreateInitializer();
            });
        }
        else {
            CreateInitializer();
        }
    }

    /// <summary>
    /// A static initializer survives a scene reload, so after ReloadGame it logs into the game at
    /// once. On the first run it waits for Init to finish and then for a 0.5-second delay.
    /// </summary>
    void CreateInitializer() {
        if (initializer == null) {
            initializer = new Initializer();
            initializer.Init(() => {
                StartCoroutine(DelayedStart());
            });
        }
        else {
            initializer.LogToGame();
        }
    }

    IEnumerator DelayedStart() {
        yield return new WaitForSeconds(.5f);
        initializer.LogToGame();
    }

    private void InitializeGoogleAnalytics() {
        googleAnalytics = (Instantiate(Resources.Load("GoogleAnalytics/GAv3release")) as GameObject).GetComponent<GoogleAnalyticsV3>();

        googleAnalytics.StartSession();
        googleAnalytics.LogEvent("Init", "InitGP", "Initialize Google Play", 1);
    }

    /// <summary>
    /// masterTextureLimit 2 drops textures to a quarter of their resolution and 1 to half. For
    /// example, a ramSize of 700 fails the first test and passes the second, so textures load at
    /// half size.
    /// </summary>
    private void SetTextureQuality() {
        int ramSize = Utilities.GetDeviceRamSize();

        if (ramSize < 550) {
            QualitySettings.masterTextureLimit = 2;
            Debug.LogError(string.Format("Quality set for quater: {0}", ramSize));
        }
        else if (ramSize < 800) {
            QualitySettings.masterTextureLimit = 1;
            Debug.LogError(string.Format("Quality set for half: {0}", ramSize));
        }
        else {
            QualitySettings.masterTextureLimit = 0;
            Debug.LogError(string.Format("Quality set for full: {0}", ramSize));
        }
    }

    /// <summary>
    /// tutorialStep is set before sending, and the order matters because endpoints reads it.
    /// Changing to FinishTutorial switches endpoints to the real server, so the finishing step is
    /// reported there.
    /// </summary>
    public static void ChangeStep(MiniGameTutorial.TutorialEnum step) {
            tutorialStep = step;
            endpoints.SendTutorialStep((int)step, step.ToString(), MiniGameTutorial.TUTORIAL_NAME, tutorialVersion);
    }

    /// <summary>
    /// This step does not affect which server endpoints picks; it is reported under BC_TUTORIAL
    /// with the same tutorialVersion.
    /// </summary>
    public static void ChangeBcStep(SendPetTutorial.BcTutorial step)
    {
        bcTutorialStep = step;
        endpoints.SendTutorialStep((int)step, step.ToString(), MiniGameTutorial.BC_TUTORIAL, tutorialVersion);
    }

    /// <summary>
    /// A stored preference wins, and "none" marks that nothing is stored yet. Otherwise English
    /// maps to "en", Polish to "pl", and any other system language to "en". The result is stored so
    /// later calls return it straight away.
    /// </summary>
    public string GetLanguage(){
		string language = PlayerPrefs.GetString("language", "none");
		if(language != "none"){
			return language;
		}
		switch(Application.systemLanguage){
		case SystemLanguage.English:
			PlayerPrefs.SetString("language", "en");
			return "en";
		case SystemLanguage.Polish:
			PlayerPrefs.SetString("language", "pl");
			return "pl";
		}
		PlayerPrefs.SetString("language", "en");
		return "en";
	}

    public static void BlockTouch() {
        instance.touchBlocker.SetActive(true);
    }

    /// <summary>
    /// Once hidden, the blocker is moved in front of the first slave camera. For example, a camera
    /// z of 10 and a Depth of 1 give a z of 8.
    /// </summary>
    public static void EnableTouch() {
        instance.touchBlocker.SetActive(false);
        if(instance.root.GetComponent<Root>().slaveCameras.Count > 0) {
            Vector3 pos = instance.root.GetComponent<Root>().slaveCameras[0].transform.localPosition;
            instance.touchBlocker.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(0f, 0f, pos.z - instance.touchBlocker.GetComponent<AnchoredWidget>().Depth * 2f));
        }
    }

    public static string GetSnsLink() {
        return HttpsBackendUrl + "/sns/";
    }

    /// <summary>
    /// True when either Food or Play is at or below the start_feeling_sad threshold. It needs both
    /// player and gameModel to be set.
    /// </summary>
    public static bool Sad { 
        get {
             return player.Food <= gameModel.settings.global_settings.start_feeling_sad || player.Play <= gameModel.settings.global_settings.start_feeling_sad;
        }
    }

    public static WindowsCatalogue WindowsCatalogue {
        get {
            return instance._windowsCatalogue.GetComponent<WindowsCatalogue>();
        }
    }

    public static void SetAccountType(AccountType type) {
        PlayerPrefs.SetInt("AccountType", (int)type);
    }

    /// <summary>
    /// Returns the enum value 0 when no account type has been saved.
    /// </summary>
    public static AccountType GetAccountType() {
        return (AccountType)PlayerPrefs.GetInt("AccountType");
    }

    public static AndroidBridge Android {
        get {
            return instance.androidBridge;
        }
    }

    public static Camera TutorialPerspectiveCamera
    {
        get
        {
            return instance.tutorialPerspectiveCamera;
        }
    }

    public static Camera TutorialOrthoCamera
    {
        get
        {
            return instance.tutorialOrthoCamera;
        }
    }

    public static Camera Ortho2Camera {
        get {
            return instance.ortho2Camera;
        }
    }

    public static GameObject BlurQuad {
        get {
            return instance.blurQuad;
        }
    }

    /// <summary>
    /// Stars are checked first, while player.playerData still holds the old values. The data is
    /// assigned to player.playerData here only when no minigame window is open; otherwise the
    /// window's updatePlayerData receives it together with showTrails.
    /// </summary>
    public static void UpdatePlayerData(PlayerData playerData, bool showTrails = true) {
        CheckPlayerDataChange(playerData);

        GameObject giftShop = windowManager.GetOpenedWindow(WindowsCatalogue.giftShop);
        if (giftShop) {
			giftShop.GetComponent<GiftShop>().UpdatePlayerData(playerData);
		}

		GameObject miniGame = windowManager.GetOpenedWindow(WindowsCatalogue.miniGameWindow);
		if(miniGame){
			miniGame.GetComponent<MiniGameWindow>().updatePlayerData(playerData, showTrails);
		} else {
			player.playerData = playerData;
		}
    }

    /// <summary>
    /// A score is reported only when stars rise. player.playerData must be non-null here.
    /// </summary>
    private static void CheckPlayerDataChange(PlayerData playerDataToChange) {
        if (player.playerData.stars < playerDataToChange.stars) {
            SocialServisesHelper.ReportScore(playerDataToChange.stars);
        }
    }

    public static void ReloadGame() {
        SceneManager.LoadScene("Game");
    }

    void OnApplicationPause(bool pauseStatus) {
        // Runs only when the app resumes, not when it pauses.
        if(pauseStatus == false) {
            endpoints.UpdateActivityTime();
            if (fb != null) {
                fb.ActivateApp();
            }
        }
    }

    /// <summary>
    /// The throbber is removed and input unblocked so the modal can be tapped. Its confirm action
    /// opens AppLink.
    /// </summary>
    public static void HandleUnsupportedApi() {
		ModalPopup modal = windowManager.OpenWindow(WindowsCatalogue.modalPopup).GetComponent<ModalPopup>();
		modal.MoveBeforeClouds();
        windowManager.cloudTransition.DestroyThrobber();
        windowManager.DisposeThrobberAndEnableInput();
        modal.Init(lockit.Get("old_api"), delegate {
			Application.OpenURL(AppLink);
		});
	}

    public static AnimationClip HappyClip {
        get {
            return instance.happyClip;
        }
    }

    public static Tweener tweener {
        get {
            return instance._tweener;
        }
    }

    public Tweener _tweener;
}
