/*
 * Each test launches the game through GameHost and plays a sign-in, resume, push, bundle,
 * timed-gift or settings flow by tapping widgets and stepping frames. It then checks both what the
 * game shows and what the in-process game server recorded or holds. Server state is read and
 * changed inside lock(Server.Sync), because the server answers while the frame loop runs. Tests of
 * a later start dispose the first host and pass its PrefsDir to a new one, so the second launch
 * reads the same PlayerPrefs. The first host must be gone before the next is built, since building
 * one resets every game static.
 */
using System.Collections.Generic;
using System.Linq;
using Chui;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>Sign-in, session, push, bundles and settings, through the game's own code as a player meets them.</summary>
public class SessionTests
{
	[Fact]
	public void FacebookSignInFromTheWelcomeWindowReachesTheMiniGame()
	{
		using var game = new GameHost();
		game.Tap(game.WaitFor<WelcomeWindow>(c => c.welcomeWindow).fbButton);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);

		// Read only after the mini-game window opened, so the sign-in has finished and the token
		// is the one the game sent.
		string token = AccessToken.CurrentAccessToken.TokenString;
		// Single proves the Facebook sign-in sent exactly one FacebookLogin, and the server keys
		// that player by "facebook:" plus the same token.
		Assert.Equal(token, (string)game.Calls("FacebookLogin").Single()[0]);
		Assert.Equal("facebook:" + token, game.Server.Current.Login);
		Assert.Equal(game.Server.Current.Id, _.player.playerData.id);
		Assert.False(game.Sent("Login"));
		Assert.Equal("ready", _.player.playerData.GetFacebookReward().state); // a Facebook account has earned the connect reward
		// The welcome window may close a few frames after the mini-game opens, so this waits
		// rather than checks at once.
		Assert.True(game.RunUntil(() => game.Window(c => c.welcomeWindow) == null));
		Assert.Equal(AccountType.FACEBOOK, _.GetAccountType());
	}

	/// <summary>A first start signed in with Facebook; then the Facebook session ends outside the game. Gives the PlayerPrefs folder.</summary>
	static string SignedInWithFacebookThenLoggedOut()
	{
		// The using declaration disposes this host when the method returns, after PrefsDir has
		// been read, so the caller can launch again on the same prefs.
		using var first = new GameHost();
		first.Tap(first.WaitFor<WelcomeWindow>(c => c.welcomeWindow).fbButton);
		first.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// The game's prefs still record a Facebook account while the SDK has no session; the next
		// launch with these prefs meets that mismatch.
		FB.LogOut();
		return first.PrefsDir;
	}

	[Fact]
	public void LaterStartWithoutFacebookOffersARetryThatSignsIn()
	{
		// On that next launch the game opens the Facebook error popup instead of the welcome
		// window.
		using var game = new GameHost(SignedInWithFacebookThenLoggedOut());
		var popup = game.WaitFor<FBModalPopup>(c => c.fbModalPopup);
		Assert.Equal(_.lockit.Get("fb_connect_error", _.language), popup.content.text);

		// The second tap below succeeds, so this flag turns away only the one attempt.
		FB.StandInRefuseNextLogin = true; // the player cancels the Facebook dialog: the popup stays
		game.Tap(popup.connect);
		game.Frames(10);
		Assert.NotNull(game.Window(c => c.fbModalPopup));
		// A cancelled Facebook dialog must not reach the game server.
		Assert.False(game.Sent("FacebookLogin"));

		game.Tap(popup.connect);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.Null(game.Window(c => c.fbModalPopup));
		// Single shows the cancelled tap sent nothing and the successful one sent exactly one
		// login.
		Assert.Equal(AccessToken.CurrentAccessToken.TokenString, (string)game.Calls("FacebookLogin").Single()[0]);
	}

	[Fact]
	public void RefusedFriendsPermissionThenNoFacebookFallsBackToDeviceLogin()
	{
		string prefs = SignedInWithFacebookThenLoggedOut();
		// Scoped in its own block so this launch is disposed before the next one below is built on
		// the same prefs.
		using (var second = new GameHost(prefs)) {
			var popup = second.WaitFor<FBModalPopup>(c => c.fbModalPopup);
			FB.StandInRefuseFriendsPermission = true; // signs in, but without the friends list: the popup stays
			second.Tap(popup.connect);
			second.Frames(10);
			Assert.NotNull(second.Window(c => c.fbModalPopup));
			Assert.False(second.Sent("FacebookLogin"));
		}
		// The third launch shows permission_error instead of fb_connect_error, so the refused
		// friends permission was kept in the prefs.
		using var game = new GameHost(prefs);
		var again = game.WaitFor<FBModalPopup>(c => c.fbModalPopup);
		Assert.Equal(_.lockit.Get("permission_error", _.language), again.content.text);
		game.Tap(again.noFacebook);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// The noFacebook button falls back to a login keyed by this device's id.
		Assert.Equal("device:" + SystemInfo.deviceUniqueIdentifier, game.Server.Current.Login);
		Assert.False(game.Sent("FacebookLogin"));
		Assert.Equal(AccountType.DEVICE, _.GetAccountType());
	}

	[Fact]
	public void ServerErrorShowsTheErrorModalWhoseOkReloadsTheGame()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		lock (game.Server.Sync) game.Server.Sessions.Clear(); // the server lost the session
		Engine.ApplicationPause(false); // the resume asks for the player's data, a call with no error handler of its own

		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal(_.lockit.Get("server_error", _.language), modal.content.GetComponent<TextContent>().text);
		// The failing call surfaces through Engine.OnException, so this test checks the exception
		// instead of expecting none.
		Assert.Contains(game.Exceptions, e => e is ServerError && e.Message.Contains("not logged in"));
		// Counted before OK so that the reload's single new Login can be checked exactly.
		int logins = game.Calls("Login").Count;
		game.Tap(modal.actionButton);
		var again = game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// A different component shows that the reload built a new mini-game window instead of
		// reusing the old one.
		Assert.NotSame(mini, again);
		Assert.Equal(logins + 1, game.Calls("Login").Count);
		Assert.Null(game.Window(c => c.modalPopup));
	}

	/// <summary>A login of that device id sent to the game's server from elsewhere (another device, with its own cookies); gives its player.</summary>
	static GameServer.Player LoginElsewhere(GameHost game, string deviceId)
	{
		// A separate HttpClient shares no cookies with the game, so the server treats it as
		// another client.
		using var http = new System.Net.Http.HttpClient();
		// The body is the server's call format: an id, the method name and its params, here the
		// device id and the language.
		string login = "{\"id\":1,\"method\":\"Login\",\"params\":[\"" + deviceId + "\",\"en\"]}";
		// Result blocks until the reply; EnsureSuccessStatusCode throws on a non-success status,
		// so a failed login fails the test.
		http.PostAsync(game.Server.Url + "/game/index/apiVersion/" + game.Server.ApiVersion, new System.Net.Http.StringContent(login)).Result.EnsureSuccessStatusCode();
		return game.Server.FindPlayer(deviceId);
	}

	[Fact]
	public void EachDevicesCallsChangeOnlyItsOwnPlayer()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		var other = LoginElsewhere(game, "another-device");
		var own = game.Server.FindPlayer(SystemInfo.deviceUniqueIdentifier);
		// Both energies are taken before the spin, so each can be compared with its own start.
		double energy = own.Energy, otherEnergy = other.Energy;
		lock (game.Server.Sync) // the wheel stops on coins, which leave energy as the spin's cost left it
			foreach (System.Text.Json.Nodes.JsonObject part in game.Server.Model["settings"]["wheel_parts"].AsArray())
				part["probability"] = (string)part["action_id"] == "sc1" ? 1 : 0;
		game.Tap(mini.spinButton);
		Assert.True(game.RunUntil(() => game.Sent("SpinWheel") && !mini.wheel.IsWheeling, 300));
		lock (game.Server.Sync) {
			// Own energy drops by exactly one spin's cost while the other player's stays put, so
			// the spin changed only the caller's player.
			Assert.Equal(energy - 1, own.Energy);
			Assert.Equal(otherEnergy, other.Energy);
		}
	}

	[Fact]
	public void SupersededSessionSaysTheAccountIsLoggedInElsewhere()
	{
		using var game = new GameHost();
		game.PlayPastTutorial();
		LoginElsewhere(game, SystemInfo.deviceUniqueIdentifier); // the same account signs in on another device
		// Resuming makes a call under the old session, which the server now rejects.
		Engine.ApplicationPause(false);

		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		// The exact message tells this rejection apart from a lost session.
		Assert.Contains(game.Exceptions, e => e is ServerError && e.Message == "You are already logged in.");
		Assert.Equal(_.lockit.Get("server_error", _.language), modal.content.GetComponent<TextContent>().text);

		// Its OK reloads the game, whose calls before the new login, still under the superseded session, leave no error behind.
		int logins = game.Calls("Login").Count;
		game.Tap(modal.actionButton);
		// Waits for both the new Login and the rebuilt window, since either may come first.
		Assert.True(game.RunUntil(() => game.Calls("Login").Count > logins && game.Window(c => c.miniGameWindow) != null));
		// The extra frames give late replies to calls made under the old session time to raise a
		// modal if they were going to.
		game.Frames(30);
		Assert.Null(game.Window(c => c.modalPopup));
	}

	[Fact]
	public void LostConnectionDuringASpinGoesThroughTheSpinsOwnErrorPath()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		int calls = -1, quiet = 0; // the start's calls all answered: no new call for 60 frames
		// quiet counts frames in a row with no new call and drops to 0 on any new one; calls
		// starts at -1 so the first frame never counts. For example, counts 7, 7, 7 give quiet 0,
		// 1, 2.
		Assert.True(game.RunUntil(() => { int n = game.Server.GetCalls().Count; quiet = n == calls ? quiet + 1 : 0; calls = n; return quiet >= 60; }));
		// With the server stopped, the spin's request cannot connect.
		game.Server.Stop();
		// The wheel's own spin widget, so the failure goes through the spin's error handling.
		game.Tap(mini.wheel.spin);

		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal(_.lockit.Get("server_error", _.language), modal.content.GetComponent<TextContent>().text);
		Assert.Contains(game.Exceptions, e => e is ServerError);
		game.Tap(modal.actionButton); // this OK only closes the popup and gives the spin back
		game.Frames(2);
		Assert.Null(game.Window(c => c.modalPopup));
		// Unlike the session errors, this OK keeps the same mini-game window: no reload.
		Assert.Same(mini.gameObject, game.Window(c => c.miniGameWindow));
		// An enabled collider means the spin can be tapped again.
		Assert.True(mini.wheel.spin.GetComponent<AnchoredWidget>().isColliderEnabled);
	}

	[Fact]
	public void ResumeSendsActivityTimeActivatesFacebookAndRefreshesTheMiniGame()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		var log = new List<string>();
		// Log messages are collected so that the Facebook activation line can be found; the
		// handler is removed before the assertions.
		System.Action<string, LogType> onLog = (m, t) => log.Add(m);
		Engine.OnLog += onLog;
		// Coins change only on the server, so the new count can reach the screen only through the
		// resume's refresh.
		lock (game.Server.Sync) game.Server.Current.Coins = 1234;
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);

		// The space is the game's thousands separator; on failure the message shows the text it
		// had.
		Assert.True(game.RunUntil(() => mini.softCurrency.text == "1 234"), mini.softCurrency.text);
		Engine.OnLog -= onLog;
		// One resume sends exactly one activity time.
		Assert.Single(game.Calls("UpdateActivityTime"));
		Assert.Contains("FB stand-in: ActivateApp", log);
	}

	[Fact]
	public void PushIdsReachTheServerAndOpenedNotificationsAreCounted()
	{
		using var game = new GameHost();
		game.PlayPastTutorial();
		Assert.True(game.RunUntil(() => game.Sent("UpdatePushNotification")));
		var methods = game.Server.GetCalls().Select(c => c.method).ToList();
		// The push id reaches the server before the push update.
		Assert.True(methods.IndexOf("SetPushNotificationId") < methods.IndexOf("UpdatePushNotification"));
		// The id the push layer stored in PlayerPrefs is the one the server keeps.
		string id = PlayerPrefs.GetString("OneSignalStandInPlayerId");
		Assert.Equal(id, game.Server.Current.PushId);
		Assert.Equal("local-" + id, game.Server.Current.PushToken);

		OneSignal.DeliverNotification("Your pet is hungry", new Dictionary<string, object> { { "type", "needs" } }, false);
		OneSignal.DeliverNotification("Seen while playing", new Dictionary<string, object> { { "type", "friends" } }, true);
		OneSignal.DeliverNotification("No type", new Dictionary<string, object>(), false);
		// Waits for two stats, then gives ten more frames so that any further stat would also be
		// counted.
		Assert.True(game.RunUntil(() => game.Calls("SendStat").Count >= 2));
		game.Frames(10);
		// The three deliveries together leave exactly these two SendStat calls, in this order.
		Assert.Equal(new[] { "notificationsOpened", "notificationsOpened_needs" }, game.Calls("SendStat").Select(c => (string)c[0]));
	}

	/// <summary>A start past the first-play tutorial; gives the progress texts the bundle popup showed before the mini-game opened.</summary>
	static List<string> StartWithBundles(GameHost game)
	{
		// Set on the template before the player exists, so the new player starts past the
		// tutorial.
		lock (game.Server.Sync) game.Server.NewPlayer["tutorialFinished"] = true;
		// A later start with a stored account skips the welcome window, so Play is tapped only
		// when no account is stored yet.
		if (_.GetAccountType() == AccountType.NONE) game.Tap(game.WaitFor<WelcomeWindow>(c => c.welcomeWindow).playButton);
		var shown = new List<string>();
		// Samples the popup's progress text on every frame until the mini-game opens; repeated
		// texts are kept.
		Assert.True(game.RunUntil(() => {
			var popup = game.Window(c => c.assetBundlePopup);
			if (popup != null) shown.Add(popup.GetComponent<AssetBundlePopup>().progressLabel.text);
			return game.Window(c => c.miniGameWindow) != null;
		}));
		// The bundle popup has closed by the time the mini-game window opens.
		Assert.Null(game.Window(c => c.assetBundlePopup));
		return shown;
	}

	[Fact]
	public void UncachedBundlesShowTheirProgressBeforeTheMiniGameOpens()
	{
		string prefs;
		using (var game = new GameHost()) {
			Assert.Equal("0%", StartWithBundles(game).First());
			// A fresh device fetches all three bundles, in this order.
			Assert.Equal(new[] { "content", "tutorial", "pets" }, game.Calls("GetBundle").Select(c => (string)c[0]));
			Assert.True(_.assetBundle.IsLoaded);
			prefs = game.PrefsDir;
		}
		using var second = new GameHost(prefs); // the bundles are cached now; a new version of one is downloaded alone
		// Raising the server's version of one bundle makes the cached copy stale.
		lock (second.Server.Sync) second.Server.Bundles["pets"]++;
		Assert.Equal("0%", StartWithBundles(second).First());
		// Only the changed bundle is fetched again.
		Assert.Equal(new[] { "pets" }, second.Calls("GetBundle").Select(c => (string)c[0]));
		Assert.True(_.assetBundle.IsLoaded);
	}

	[Fact]
	public void TimedGiftCountsDownThenAsksAtMostEveryTenSecondsUntilTheGiftComes()
	{
		using var game = new GameHost();
		// The template player starts with no gift and five seconds left.
		lock (game.Server.Sync) game.Server.NewPlayer["timedGift"] = new System.Text.Json.Nodes.JsonObject { ["hasGift"] = false, ["secondsLeft"] = 5 };
		var label = game.PlayPastTutorial().gifts.GetComponentInChildren<PetTextContent>();
		// The label counts down whole seconds, so it can show anywhere from 5 down to 1 by now.
		Assert.Matches("^[1-5]s$", label.text);

		lock (game.Server.Sync) { // the server is slow to answer: the replies wait until the lock is left
			// 540 frames pass while the lock is held, so no reply can come; the countdown reaches
			// 0s on its own.
			game.Frames(18 * 30);
			Assert.Equal("0s", label.text);
			game.Server.Current.NextTimedGift = System.DateTime.UtcNow.AddSeconds(1.5); // due 1.5 s after the replies
		}
		// From here the frames keep the clock's pace: the replies say 2 s left, and the gift is there when they end.
		Assert.True(game.RunUntil(() => { System.Threading.Thread.Sleep(40); return label.text == _.lockit.Get("open", _.language); }, 150), label.text);
		// A few more frames so that a last request is counted too.
		game.Frames(30);
		// At 5 s, again 10 s later with the first reply still out, then once when the 2 s end (or not, had the replies come late).
		Assert.InRange(game.Calls("GetTimedGift").Count, 2, 3);
	}

	/// <summary>The player taps the main screen's settings button.</summary>
	static SettingsWindow OpenSettings(GameHost game)
	{
		// WaitFor returns the window only once it is on screen, so the settings tap lands on a
		// live button.
		game.Tap(game.WaitFor<MiniGameWindow>(c => c.miniGameWindow).settings);
		return game.WaitFor<SettingsWindow>(c => c.settingsPopup);
	}

	[Fact]
	public void SettingsTogglesAreKeptSentAndObeyed()
	{
		string prefs;
		using (var game = new GameHost()) {
			game.PlayPastTutorial();
			var settings = OpenSettings(game);
			// The settings window shows the server's player id.
			Assert.Equal("Player ID: " + game.Server.Current.Id, settings.playerId.text);
			Assert.True(_.audioManager.musicManager.audioSource.enabled);
			game.Tap(settings.toggleMusicBtn);
			game.Tap(settings.toggleSfxBtn);
			Assert.False(_.audioManager.musicManager.audioSource.enabled);
			// With sound effects off, playAudio returns -1; the next launch checks the same.
			Assert.Equal(-1, _.audioManager.playAudio("Button_regular"));
			foreach (var toggle in new[] { settings.togglePetsNeedsBtn, settings.toggleFriendsBtn, settings.toggleEventsBtn, settings.toggleProfileBtn })
				game.Tap(toggle);
			game.Tap(settings.toggleProfileBtn); // the player changes their mind
			// Four toggles plus the second profile tap make five calls, each with a push key and
			// its new state.
			Assert.True(game.RunUntil(() => game.Calls("SetPushSettingState").Count == 5));
			Assert.Equal(new[] { "needs False", "friends False", "multiplayer False", "profile False", "profile True" }, game.Calls("SetPushSettingState").Select(c => c[0] + " " + c[1]));
			var data = game.Server.Current.Data;
			// The server's flags hold the final states, with profile back on.
			Assert.Equal(new[] { false, false, false, true }, new[] { "allowPetNeedsPush", "allowFriendsPush", "allowMultiplayerPush", "allowProfilePush" }.Select(f => (bool)data[f]));

			game.Tap(settings.supportButton);
			// The support button opens the localized URL, which Engine.LastOpenedURL records.
			Assert.Equal(_.lockit.Get("settings_support_url", _.language), Engine.LastOpenedURL);
			prefs = game.PrefsDir;
		}
		using var next = new GameHost(prefs); // the next start keeps music and sound off
		next.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.False(_.audioManager.musicManager.audioSource.enabled);
		Assert.Equal(-1, _.audioManager.playAudio("Button_regular"));
	}

	[Fact]
	public void SettingsConnectKeepsThePlayerAndDisconnectKeepsItOnTheDevice()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		var me = game.Server.FindPlayer(SystemInfo.deviceUniqueIdentifier);
		lock (game.Server.Sync) me.Coins = 405; // coins spent since the start
		var settings = OpenSettings(game);
		Assert.Equal(_.lockit.Get("fb_connect_info", _.language), settings.fbConnnectContent.text);
		Assert.Null(_.player.playerData.GetFacebookReward()); // a device account has not earned the connect reward
		game.Tap(settings.connectToFbButton);
		// The settings window closes once the connect has finished.
		Assert.True(game.RunUntil(() => game.Window(c => c.settingsPopup) == null));
		string token = AccessToken.CurrentAccessToken.TokenString;
		Assert.Same(me, game.Server.FindPlayer(token)); // a later Facebook sign-in finds this player
		Assert.Equal(me.Id, _.player.playerData.id);
		// Connecting past the tutorial gives the connect reward at once.
		var reward = _.gameModel.settings.global_settings;
		// The reward is added to the 405 coins set above; 20 is the starting energy the mini-game
		// shows as 20/20.
		Assert.Equal(405 + reward.fb_connect_sc, _.player.SoftCurrency);
		Assert.Equal(20 + reward.fb_connect_energy, _.player.Energy);
		Assert.Equal("claimed", _.player.playerData.GetFacebookReward().state);
		// Connecting keeps the same mini-game window: no reload.
		Assert.Same(mini, game.Window(c => c.miniGameWindow).GetComponent<MiniGameWindow>());
		// The connect goes through ConnectAccount, not FacebookLogin, as the count below shows.
		Assert.False(game.Sent("FacebookLogin"));
		Assert.Equal(AccountType.FACEBOOK, _.GetAccountType());

		settings = OpenSettings(game);
		Assert.Equal(_.lockit.Get("fb_disconnect_info", _.language), settings.fbConnnectContent.text);
		Assert.False(settings.connectToFbButton.gameObject.activeSelf);
		game.Tap(settings.disconnectFromFbButton);
		var confirm = game.WaitFor<Modal2Popup>(c => c.modal2Popup);
		Assert.Equal(_.lockit.Get("fb_disconnect_confirmation", _.language), confirm.content.GetComponent<TextContent>().text);
		game.Tap(confirm.cancelButton); // not yet
		Assert.True(game.RunUntil(() => game.Window(c => c.modal2Popup) == null, 30));
		// Cancelling the confirmation leaves the Facebook session in place.
		Assert.True(FB.IsLoggedIn);

		game.Tap(settings.disconnectFromFbButton);
		game.Tap(game.WaitFor<Modal2Popup>(c => c.modal2Popup).actionButton);
		Assert.True(game.RunUntil(() => !FB.IsLoggedIn));
		// Disconnecting removes the Facebook key from the server while the device key still finds
		// the same player.
		Assert.Null(game.Server.FindPlayer(token));
		Assert.Same(me, game.Server.FindPlayer(SystemInfo.deviceUniqueIdentifier));
		Assert.Null(game.Window(c => c.settingsPopup));
		Assert.Same(mini, game.Window(c => c.miniGameWindow).GetComponent<MiniGameWindow>());
		Assert.Equal(AccountType.DEVICE, _.GetAccountType());
		// One Login in the whole test: neither connect nor disconnect reloaded the game.
		Assert.Single(game.Calls("Login"));

		// Connecting again gives no second reward.
		game.Tap(OpenSettings(game).connectToFbButton);
		// Two ConnectAccount calls: the first connect and this one.
		Assert.True(game.RunUntil(() => game.Calls("ConnectAccount").Count == 2 && game.Window(c => c.settingsPopup) == null));
		Assert.Equal(405 + reward.fb_connect_sc, _.player.SoftCurrency);
	}

	[Fact]
	public void ConnectingAFacebookAccountWithItsOwnPlayerReloadsAsThatPlayer()
	{
		using var game = new GameHost();
		game.PlayPastTutorial();
		// A separate server player stored under the Facebook login key that the current access
		// token resolves to, as FindPlayer checks below; DeepClone keeps its data apart from the
		// template.
		var own = new GameServer.Player { Id = 100, Login = "facebook:standin-token-" + FB.StandInUserId, AuthId = "auth100", Data = game.Server.NewPlayer.DeepClone().AsObject() };
		own.Data["id"] = own.Id;
		lock (game.Server.Sync) game.Server.Players[own.Login] = own;
		game.Tap(OpenSettings(game).connectToFbButton);
		// Finding a player already on that Facebook account, the game signs in with FacebookLogin
		// and reloads as that player.
		Assert.True(game.RunUntil(() => game.Sent("FacebookLogin") && _.player.playerData?.id == own.Id && game.Window(c => c.miniGameWindow) != null));
		Assert.Same(own, game.Server.FindPlayer(AccessToken.CurrentAccessToken.TokenString));
		Assert.Equal(AccountType.FACEBOOK, _.GetAccountType());
	}

	[Fact]
	public void SettingsPlatformLoginSignsOutAndInAgain()
	{
		using var game = new GameHost();
		game.PlayPastTutorial(); // signed in to the platform at the start
		var settings = OpenSettings(game);
		var button = settings.googlePlayLogin;
		// The platform section uses the Google Play header text.
		Assert.Equal(_.lockit.Get("settings_google_play", _.language), settings.gameCenterHeader.text);
		// Already signed in, so the button shows the log-out style.
		Assert.Same(settings.logoutButtonStyle, button.normal);
		Assert.Equal(_.lockit.Get("settings_btn_log_out", _.language), button.label.text);

		game.Tap(button);
		// Signing out stores 1 under this PlayerPrefs key.
		Assert.Equal(1, PlayerPrefs.GetInt("ask_for_social_login_rejected"));
		Assert.Same(settings.loginButtonStyle, button.normal);
		Assert.Equal(_.lockit.Get("settings_btn_log_in", _.language), button.label.text);

		Engine.SocialSignInSucceeds = false; // the player cancels the platform's sign-in: nothing changes
		game.Tap(button);
		Assert.Equal(1, PlayerPrefs.GetInt("ask_for_social_login_rejected"));
		Assert.Same(settings.loginButtonStyle, button.normal);

		Engine.SocialSignInSucceeds = true;
		game.Tap(button);
		// A successful sign-in sets the key back to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("ask_for_social_login_rejected"));
		Assert.Same(settings.logoutButtonStyle, button.normal);
	}

	[Fact]
	public void LanguageChooserFromSettingsStoresTheLanguageAndTheTextsFollowIt()
	{
		string prefs;
		using (var game = new GameHost()) {
			game.PlayPastTutorial();
			var settings = OpenSettings(game);
			game.Tap(settings.languageButton);
			var language = game.WaitFor<Language>(c => c.languageWindow);
			// The settings window is hidden while the language window is open.
			Assert.False(settings.gameObject.activeSelf);
			Assert.Equal("en", language.lang.text);
			game.Tap(language.pl);
			Assert.Equal("pl", language.lang.text);
			game.Tap(language.en);
			game.Tap(language.pl);
			// After pl, en, pl the last tap is the one stored.
			Assert.Equal("pl", PlayerPrefs.GetString("language"));
			prefs = game.PrefsDir;
		}
		using var next = new GameHost(prefs); // the texts follow the stored language from the next start on
		next.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// The next launch sends the stored language as Login's second param.
		Assert.Equal("pl", (string)next.Calls("Login").Single()[1]);
		// The settings label now appears in the stored language.
		Assert.Equal("ID gracza: " + next.Server.Current.Id, OpenSettings(next).playerId.text);
	}

	/// <summary>The dev login window, opened over the welcome window; its preset buttons point at the given servers, as the scene's ServerId data does.</summary>
	static WindowLogin OpenDevLogin(GameHost game, string dev, string hockey)
	{
		game.WaitFor<WelcomeWindow>(c => c.welcomeWindow);
		// ServerId components go on the prefab before it opens, so the opened window's buttons
		// carry them; the other two buttons get one with no id set.
		var prefab = _.WindowsCatalogue.loginWindow.Prefab.GetComponent<WindowLogin>();
		prefab.devButton.AddComponent<ServerId>().id = dev;
		prefab.hockeyButton.AddComponent<ServerId>().id = hockey;
		prefab.minelixButton.AddComponent<ServerId>();
		prefab.localButton.AddComponent<ServerId>();
		_.windowManager.OpenWindow(_.WindowsCatalogue.loginWindow);
		return game.WaitFor<WindowLogin>(c => c.loginWindow);
	}

	[Fact]
	public void DevLoginOnAPresetServerLogsInAsTheTypedAccount()
	{
		using var game = new GameHost();
		// A second server acts as the preset target; the finally block stops it even when an
		// assertion fails.
		var hockey = new GameServer.Server();
		hockey.Start(0);
		try {
			var login = OpenDevLogin(game, game.Server.Url, hockey.Url);
			// The account field starts out as "Player".
			Assert.Equal("Player", login.account.text);
			game.Tap(login.hockeyButton);
			login.account.text = "tester-7";
			game.Tap(login.customButton);
			game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
			Assert.Null(game.Window(c => c.loginWindow));
			// The game's backend address switched to the chosen preset.
			Assert.Equal(hockey.Url, _.HttpsBackendUrl);
			Assert.Equal("device:tester-7", hockey.Current.Login);
			Assert.Equal(hockey.Current.Id, _.player.playerData.id);
			// The chosen server served the locale and bundles once, and the launch server got no
			// Login.
			Assert.Single(hockey.GetCalls().Where(c => c.method == "GetLocaleAndBundles"));
			Assert.False(game.Sent("Login"));
		} finally { hockey.Stop(); }
	}

	[Fact]
	public void DevLoginOnATypedAddressIsRememberedForTheNextTime()
	{
		string prefs, typed;
		var local = new GameServer.Server();
		local.Start(0);
		try {
			// The using ends with the try block, so the game is disposed before the finally stops
			// the local server.
			using var game = new GameHost();
			// Both presets point at the launch server, so only the typed address can reach the
			// local one.
			var login = OpenDevLogin(game, game.Server.Url, game.Server.Url);
			login.ipLabel.text = typed = local.Url;
			// The local button logs in at the address typed into ipLabel.
			game.Tap(login.localButton);
			login.account.text = "tester-8";
			game.Tap(login.customButton);
			game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
			Assert.Equal("device:tester-8", local.Current.Login);
			Assert.False(game.Sent("Login"));
			prefs = game.PrefsDir;
		} finally { local.Stop(); }
		using var next = new GameHost(prefs);
		var again = OpenDevLogin(next, next.Server.Url, next.Server.Url);
		// The next launch fills in the last account and address from the prefs.
		Assert.Equal("tester-8", again.account.text);
		Assert.Equal(typed, again.ipLabel.text);
	}
}
