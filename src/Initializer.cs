/*
 * Drives the app's startup and sign-in. Init prepares the Facebook wrapper, except in the editor.
 * LogToGame loads the locale and bundle list, then branches on the stored account type to the
 * welcome window, a device login or a Facebook login. Both login paths meet in OnLogged. That
 * method creates the Player and cookies, loads the game model, rebuilds the shared item collection
 * and starts the plugins. It then loads player data, and a coroutine loads asset bundles before
 * opening the mini-game window. Most steps run inside asynchronous callbacks, so their order
 * follows that nesting.
 */
using Heyzap;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Initializer
{
	private String REQUEST_IDS = "RequestIds";

	public int invitationId = -1;


	public Initializer()
	{
	}

	public void Init (Action callback)
	{
		Debug.Log("device model: " + SystemInfo.deviceModel + " os id " + SystemInfo.operatingSystem);

		// In the editor the Facebook setup is skipped and the InitFB step is never registered.
		if (Application.isEditor) {
			callback ();
		} else {
			_.fb.Init (() => {
				_.endpoints.RegisterInitStep ("InitFB");
				if (callback != null) {
					callback ();
				}
			});
		}
	}

	public void LoginToFacebook (Action callback = null)
	{
		_.fb.Login ((FacebookWrapper.LoginResult res) => {
			if (res.isLoggedIn && res.arePermissionsGranted) {
				this.FacebookLogin (callback);
			} else {
				// A failed or refused login only hides the transition clouds; the callback is not
				// invoked.
				_.windowManager.cloudTransition.HideClouds ();
			}
		});
	}

	public void InitFacebook (Action callback = null)
	{
		_.fb.Init (() => {
			if (!_.fb.IsLoggedIn) {
				// Not logged in and lacking the friends permission are handled the same way: a
				// popup offering a retry or a device login.
				this.ShowModalPopup (_.lockit.Get ("fb_connect_error", _.language, null), callback);
			} else if (_.fb.IsUserFriendsGranted ()) {
				this.FacebookLogin (callback);
			} else {
				this.ShowModalPopup (_.lockit.Get ("permission_error", _.language, null), callback);
			}
		});
	}

	public void LogToGame ()
	{
		// Any platform other than iPhone is reported as android.
		var platform = "android";
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = "ios";
		}


		_.endpoints.GetLocaleAndBundles (platform, (LocaleAndBundles localeAndBundles) => {
			_.endpoints.RegisterInitStep ("Localization");

			_.lockit = localeAndBundles.locale;
			_.bundles = localeAndBundles.bundles;

			var accType = _.GetAccountType ();
			if (accType == AccountType.NONE) {
				_.windowManager.cloudTransition.HideClouds ();
				_.windowManager.OpenWindow (_.WindowsCatalogue.welcomeWindow);
			} else if (accType == AccountType.DEVICE) {
				// A device account drops any lingering Facebook session before logging in.
				if (_.fb.IsLoggedIn) {
					_.fb.Logout ();
				}
				this.DeviceLogin (delegate() { });
			} else if (accType == AccountType.FACEBOOK) {
				this.InitFacebook (delegate() { });
			}
		});
	}

	private void ShowModalPopup (String text, Action callback)
	{
		_.windowManager.cloudTransition.HideClouds ();
		_.windowManager.DisposeThrobberAndEnableInput ();
		GameObject modalPopup = _.windowManager.OpenWindow (_.WindowsCatalogue.fbModalPopup);
		var popup = modalPopup.GetComponent<FBModalPopup> ();
		popup.content.text = text;

		// The popup closes only after a successful login with permissions; a failed attempt leaves
		// it open.
		popup.connect.OnClicked.Set ((ti) => {
			_.fb.Login ((FacebookWrapper.LoginResult res) => {
				if (res.isLoggedIn && res.arePermissionsGranted) {
					this.FacebookLogin (callback);
					_.windowManager.CloseWindow (modalPopup);
				}
			});
			return true;
		});

		popup.noFacebook.OnClicked.Set ((ti) => {
			this.DeviceLogin (callback);
			_.windowManager.CloseWindow (modalPopup);
			return true;
		});
	}

	public void FacebookLogin (Action callback = null)
	{
		_.SetAccountType (AccountType.FACEBOOK);
		_.BlockTouch ();

		_.endpoints.FacebookLogin (_.fb.AccessToken, _.language, UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.operatingSystem, Utilities.GetPlatform (), (LoginResponse res) => {
			if (res.error != null) {
				_.EnableTouch ();
				// On a server error the caller's callback is replaced by an empty one, so it never
				// runs from this attempt.
				this.ShowModalPopup (_.lockit.Get ("fb_connect_error", _.language, null), delegate() {
				});
			} else {
				this.OnLogged (res);
				if (callback != null) {
					callback ();
				}
			}
		});
	}

	public void DeviceLogin (Action callback = null)
	{
		_.SetAccountType (AccountType.DEVICE);
		_.windowManager.CreateThrobberAndBlockInput ();
		// The device's unique identifier serves as the account id.
		this.Login (SystemInfo.deviceUniqueIdentifier, callback);
	}

	public void Login (string id, Action callback = null)
	{
		_.endpoints.Login (id, _.language, UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.operatingSystem, Utilities.GetPlatform (), (LoginResponse res) => {
			if (res.error != null) {
				// The exception is thrown inside the response callback, so OnLogged and the
				// callback are skipped.
				throw new ServerError ("Login failed: " + res.error.text, null);
			}
			this.OnLogged (res);
			if (callback != null) {
				callback ();
			}
		});
	}

	private void OnLogged (LoginResponse res)
	{
		_.endpoints.RegisterInitStep ("Registered");
		PlayerPrefs.DeleteKey (REQUEST_IDS);

		// The Player is created before the game model arrives, and its data is filled later by
		// GetPlayerData.
		_.player = new Player ();


		_.cookies = new Cookies (res.authId);
		_.gameId = res.gameId;
		_.endpoints.GetGameModel ((GameModel gm) => {
			_.endpoints.RegisterInitStep ("GameModel");

			_.gameModel = gm;
			// The collection is cleared before items are added, so a repeated login does not
			// duplicate shared items.
			SharedItemsCollection.Instance.allSharedItems.Clear ();
			SharedItemsCollection.Instance.AddSharedItems (_.gameModel.content.global_upgrades);
			this.InitializePlugins (res);
			this.GetPlayerData (() => {
			});
			_.fb.GetDeferredUrl ((String url) => {
				_.endpoints.TrackCampaign (Utilities.GetUrlParams (url));
			});

			this.GetAppLink ();
		});
	}

	private void GetAppLink ()
	{
		_.fb.GetAppLink ((String appLink) => {
			Debug.Log ("APPLINK: " + appLink);
			if (!String.IsNullOrEmpty (appLink)) {
				_.endpoints.SendAppLink (Utilities.GetUrlParams (appLink));
			}
		});
	}

	private void InitializePlugins (LoginResponse res)
	{
		this.InitializeOneSignal ();
		this.InitializeMAT (res);
		_.purchaseManager.Initialize ();
		HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 0);
		HZIncentivizedAd.Fetch ();
	}

	private void GetPlayerData (Action callback)
	{
		_.endpoints.LoadPlayer ((PlayerData pd) => {
			_.endpoints.RegisterInitStep ("PlayerData");
			_.player.playerData = pd;

			_.instance.StartCoroutine (this.LoadBundle (pd, callback));
		});
	}

	private System.Collections.IEnumerator LoadBundle (PlayerData pd, Action callback)
	{
		// With no bundles, the cloud, touch-blocking and preload steps are skipped and the game
		// window opens at once.
		if (_.bundles.Count > 0) {
			_.windowManager.cloudTransition.ShowClouds ();
			_.assetBundle.Init (_.bundles);

			_.BlockTouch ();
			GameObject bundlePopup = null;

			// After the tutorial the coroutine waits for every bundle and shows a progress popup
			// if any are uncached. During the tutorial, loading runs in a separate coroutine
			// without waiting.
			if (_.player.TutorialFinished) {
				List<AssetBundleLoader> loaders = _.assetBundle.GetNotCachedBundles ();
				if (loaders.Count > 0) {
					bundlePopup = _.windowManager.OpenWindow (_.WindowsCatalogue.assetBundlePopup);
					bundlePopup.GetComponent<AssetBundlePopup> ().Init (loaders);
					Utilities.MoveBeforeClouds (bundlePopup);

					yield return _.assetBundle.LoadAllBundles ();
					_.windowManager.CloseWindow (bundlePopup);
				} else {
					yield return _.assetBundle.LoadAllBundles ();
				}

				_.pets.PreloadPets ();
			} else {
				_.instance.StartCoroutine (_.assetBundle.LoadAllBundles ());
			}
		}

		_.windowManager.cloudTransition.HideClouds ();
		_.EnableTouch ();
		MiniGameWindow miniGameWindow = _.windowManager.OpenWindow (_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow> ();
		miniGameWindow.Init (pd);
		miniGameWindow.DestroyThorberOnEnter ();

		if (pd.hasUnreadMessages ()) {
			_.windowManager.OpenWindow (_.WindowsCatalogue.notificationsWindow);
		}	
		callback ();
	}

	private void InitializeMAT (LoginResponse res)
	{
		MATScript.Instance.InitializeMAT ();
		MATScript.Instance.CheckDefferedLinks ();
		MATScript.Instance.SetUser (res.player);
	}

	private String GetOneSignalAppId ()
	{
		return "YOUR_ONESIGNAL_APP_ID";
	}

	private void InitializeOneSignal ()
	{
		OneSignal.Init (this.GetOneSignalAppId (), "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);

		OneSignal.GetIdsAvailable ((String playerId, String pushToken) => {
			_.endpoints.SetPushNotificationId (playerId, pushToken, () => {
				_.endpoints.UpdatePushNotification ();
			});
		});
	}

	private static void HandleNotification (string message, Dictionary<string, object> additionalData, bool isActive)
	{
		// Stats are sent only for notifications that carry a "type" and arrive while the app is
		// not active.
		if (additionalData.ContainsKey ("type") && !isActive) {
			_.endpoints.SendStat ("notificationsOpened");
			_.endpoints.SendStat ("notificationsOpened_" + additionalData ["type"]);
		}
	}
}
