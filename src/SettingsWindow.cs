/*
 * Runs the settings window. Start wires the Facebook, support, language and close buttons, ties
 * six sliders to saved audio and push preferences, and sets up the social-login segment by
 * platform. Android gets a Google Play login/logout button. iOS shows Game Center and hides the
 * segment once the player is authenticated, and other platforms hide the segment. Login and logout
 * reuse one button, swapping its style, text and click handler and recording the player's choice
 * in PlayerPrefs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Chui;

public class SettingsWindow : MonoBehaviour
{



	public GameObject mainFrame;
	public PetTextContent fbConnnectContent;

	public PetButton connectToFbButton;
	public PetButton inviteButton;
	public PetButton disconnectFromFbButton;

	public Button closeBtn;

	public GameObject languageButton;
	public QuadContent langIcon;

	public GameObject toggleMusicBtn;
	public GameObject toggleSfxBtn;
	public GameObject togglePetsNeedsBtn;
	public GameObject toggleFriendsBtn;
	public GameObject toggleEventsBtn;       
	public GameObject toggleProfileBtn;      
	
	public QuadContent googlePlayIcon;
	public GameObject googlePlaySegment;
	public PetButton googlePlayLogin;
	public GameObject logoutButtonStyle;
	public GameObject loginButtonStyle;
	public PetTextContent playerId;
	public PetTextContent gameCenterHeader;
	private FakeSliderButton toggleMusicSlider;
	private FakeSliderButton toggleSfxSlider;
	private FakeSliderButton togglePetsNeedsSlider;
	private FakeSliderButton toggleFriendsSlider;    
	private FakeSliderButton toggleEventsSlider;     
	private FakeSliderButton toggleProfileSlider;    

	public PetButton supportButton;

	[Serializable]
	public class NationFlag
	{
		public string lang;
		public Texture texture;
	};

	public List<NationFlag> nationsFlags;
	public Material googlePlayeIcon;
	public Material gameCenterIcon;

	public void CloseMe ()
	{
		_.windowManager.CloseWindow (this);
	}

	public void Start()
	{
		SetFacebookBtn(_.fb.IsLoggedIn);

		SetSupportBtn();

		SetLanguageBtn();

		closeBtn.SetClickListener((ti)=>
		{
			CloseMe();
		});

		// The sliders must be fetched before the SetState and AddAction calls below, and each
		// toggle GameObject needs a FakeSliderButton among its children.
		toggleMusicSlider     = toggleMusicBtn.GetComponentInChildren<FakeSliderButton>();
		toggleSfxSlider       = toggleSfxBtn.GetComponentInChildren<FakeSliderButton>();
		togglePetsNeedsSlider = togglePetsNeedsBtn.GetComponentInChildren<FakeSliderButton>();
		toggleFriendsSlider   = toggleFriendsBtn.GetComponentInChildren<FakeSliderButton>();
		toggleEventsSlider    = toggleEventsBtn.GetComponentInChildren<FakeSliderButton>();    
		toggleProfileSlider   = toggleProfileBtn.GetComponentInChildren<FakeSliderButton>();   

		// Music and sfx are stored inverted: 0, which is also the default when the key is unset,
		// means on, so with no saved value both sliders start on.
		toggleMusicSlider.SetState(PlayerPrefs.GetInt("toggleMusic", 0) == 0);
		toggleSfxSlider.SetState(PlayerPrefs.GetInt("toggleSfx", 0) == 0);
		// The push toggles read their state from playerData, while changes go out through
		// SetPushSettingState with a callback that ignores the returned PlayerData.
		togglePetsNeedsSlider.SetState(_.player.playerData.allowPetNeedsPush);
		toggleFriendsSlider.SetState(_.player.playerData.allowFriendsPush);
		toggleEventsSlider.SetState(_.player.playerData.allowMultiplayerPush);      
		toggleProfileSlider.SetState(_.player.playerData.allowProfilePush);         

		toggleMusicSlider.AddAction(()=>ToggleMusic(true), ()=>ToggleMusic(false));
		toggleSfxSlider.AddAction(()=>ToggleSfx(true), ()=>ToggleSfx(false));
		togglePetsNeedsSlider.AddAction(()=>TogglePetsNeeds(true), ()=>TogglePetsNeeds(false));
		toggleFriendsSlider.AddAction(()=>ToggleFriends(true), ()=>ToggleFriends(false));
		toggleEventsSlider.AddAction(()=>ToggleEvents(true), ()=>ToggleEvents(false));       
		toggleProfileSlider.AddAction(()=>ToggleProfile(true), ()=>ToggleProfile(false));     

		playerId.text = _.lockit.Get("player_id", _.language, _.player.playerData.id);

		if (Application.platform == RuntimePlatform.Android) {
			SetForAndroid();
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			SetForGameCenter();
		} else {
			HideElementSocial();
		}
	}

	private void SetForGameCenter()
	{
		gameCenterHeader.text = _.lockit.Get("settings_gamecenter", "none");
		googlePlayIcon.material = gameCenterIcon;
		googlePlaySegment.SetActive(true);

		// On iOS an authenticated user needs no button, so the segment is hidden; otherwise a
		// successful login hides it.
		if(Social.localUser.authenticated)
			HideElementSocial();
		else
			SetGooglePButtonForLogin(()=>HideElementSocial());
	}

	private void SetForAndroid()
	{
		gameCenterHeader.text = _.lockit.Get("settings_google_play", "none");
		googlePlayIcon.material = googlePlayeIcon;
		googlePlaySegment.SetActive(true);

		if(Social.localUser.authenticated)
			SetGooglePButtonForLogout();
		else
			SetGooglePButtonForLogin();
	}
	
	private void HideElementSocial()
	{
		// The frame shrinks by the segment's height before the segment is hidden, so no empty gap
		// is left where it was.
		mainFrame.GetComponent<AnchoredWidget>().Height -= googlePlaySegment.GetComponent<AnchoredWidget>().Height;
		googlePlaySegment.SetActive(false);
	}

	private void SetGooglePButtonForLogin(Action onSuccess = null)
	{
		// The last _Params component is 0 in the login state and 1 in the logout state.
		googlePlayIcon.GetComponent<Renderer>().material.SetVector("_Params", new Vector4(1,1,1,0));
		googlePlayLogin.normal = loginButtonStyle;
		googlePlayLogin.SetText(_.lockit.Get("settings_btn_log_in", _.language));
		googlePlayLogin.OnClicked.Set((ti) => {
			SocialServisesHelper.Login((success)=> 
			{
				// Only a successful login resets the rejected flag to 0 and switches the button to
				// logout; a failed login leaves the login button as it is.
				if(success)
				{
					PlayerPrefs.SetInt("ask_for_social_login_rejected", 0);

					SetGooglePButtonForLogout();

					if(onSuccess != null)
						onSuccess();
				}
			});

			return true;
		});
		googlePlayLogin.Revalidate();
	}
	
	private void SetGooglePButtonForLogout()
	{
		googlePlayIcon.GetComponent<Renderer>().material.SetVector("_Params", new Vector4(1,1,1,1));
		googlePlayLogin.normal = logoutButtonStyle;
		googlePlayLogin.SetText(_.lockit.Get("settings_btn_log_out", _.language));
		googlePlayLogin.OnClicked.Set((ti) => {
			SocialServisesHelper.Logout();
			// Logging out records social login as rejected (1) and turns the button back into a
			// login button with no onSuccess action.
			PlayerPrefs.SetInt("ask_for_social_login_rejected", 1);
			SetGooglePButtonForLogin();
			return true;
        });
		googlePlayLogin.Revalidate();
	}

	public void ToggleMusic(bool enable)
	{
		// Writes the inverted value that Start reads: 0 for enabled and 1 for disabled.
		PlayerPrefs.SetInt("toggleMusic", enable ? 0 : 1);
		_.audioManager.musicManager.EnableMusic(enable);
	}
	
	public void ToggleSfx(bool enable)
	{
		_.audioManager.Enable(enable);
	}

	public void TogglePetsNeeds(bool enable)
	{
		// Each push toggle sends its own category key, here needs, to the endpoint.
		_.endpoints.SetPushSettingState("needs", enable, (PlayerData pd)=>{});
	}
	
	public void ToggleFriends(bool enable)
	{
		_.endpoints.SetPushSettingState("friends", enable, (PlayerData pd)=>{});
	}
	
	public void ToggleEvents(bool enable)
	{
		_.endpoints.SetPushSettingState("multiplayer", enable, (PlayerData pd)=>{});
	}

	public void ToggleProfile(bool enable)
	{
		Debug.Log(enable);
		_.endpoints.SetPushSettingState("profile", enable, (PlayerData pd)=>{});
	}

	private void SetLanguageBtn()
	{
		// Opening the language window deactivates this window instead of closing it.
		Util.GetEventHandlers(languageButton).onClicked.Add(delegate(TouchInfo arg)
		{
			_.windowManager.OpenWindow(_.WindowsCatalogue.languageWindow);
			gameObject.SetActive(false);
			return true;
		});

		SetLanguageFlag();
	}

	private void SetLanguageFlag()
	{
		if(langIcon == null)
			return;
		
		// The flag texture is loaded from a path built from the current language, so a language
		// value of en loads flag_en. The renderer's material is then assigned back to langIcon.
		langIcon.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture>(String.Format("UI/Common/Materials/settings/flag_{0}", _.language));
		langIcon.material = langIcon.GetComponent<Renderer>().material;
	}


	private void SetFacebookBtn(bool connected)
	{
		// Exactly one of the connect and disconnect buttons is visible, and the info text matches
		// the current state.
		connectToFbButton.gameObject.SetActive(!connected);
		disconnectFromFbButton.gameObject.SetActive(connected);

		fbConnnectContent.text = connected ? _.lockit.Get("fb_disconnect_info", _.language) : _.lockit.Get("fb_connect_info", _.language);

		connectToFbButton.OnClicked.Set((ti) => {
			// The window closes once the connect call reports back.
			_.fb.ConnectAccount(() => {
				_.windowManager.CloseWindow(gameObject);
			});

			return true;
		});
		
		inviteButton.OnClicked.Set((ti) => {
			_.windowManager.OpenWindow(_.WindowsCatalogue.inviteOtherWaysPopup);
			
			return true;
		});

		disconnectFromFbButton.OnClicked.Set((ti) =>{
			GameObject modalPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.modal2Popup);
			// Confirming closes the popup and this window before disconnecting; the cancel action
			// does nothing here.
			modalPopup.GetComponent<Modal2Popup>().Init(_.lockit.Get("fb_disconnect_confirmation", _.language), ()=>{
				_.windowManager.CloseWindow(modalPopup);
				_.windowManager.CloseWindow(gameObject);
				_.fb.DisconnectAccount();
			}, ()=>{});
			
			return true;
		});
	}

	private void SetSupportBtn()
	{
		supportButton.OnClicked.Add((ti) => {
			OpenSupport();
			return true;
		});
	}

	private void OpenSupport()
	{
		// The support URL comes from the localisation table, so it can differ by language.
		Application.OpenURL (_.lockit.Get ("settings_support_url", _.language));
	}
}
