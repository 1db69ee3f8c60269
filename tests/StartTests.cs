using System.Linq;
using Chui;
using UnityEngine;
using Xunit;

/// <summary>The start: the example's scene against the server stand-in, as a player launches the game.</summary>
public class StartTests
{
	/// <summary>The game's client, with a server that answers the device login with an error.</summary>
	class RefusedLogin : ServerActions
	{
		public override void Login(string deviceId, string language, string deviceModel, string os, string platform, System.Action<LoginResponse> callback)
		{
			callback(new LoginResponse { error = new Error { code = 1, text = "account locked" } });
		}
	}

	[Fact]
	public void NewPlayerTapsPlayAndReachesTheMiniGame()
	{
		using (var refused = new GameHost()) { // a refused login reports its error and asks for nothing as a signed-in player
			_.realEndpoints = new RefusedLogin();
			refused.Tap(refused.WaitFor<WelcomeWindow>(c => c.welcomeWindow).playButton);
			Assert.True(refused.RunUntil(() => refused.Exceptions.Count > 0));
			refused.Frames(30);
			Assert.Contains(refused.Exceptions, e => e is ServerError && e.Message.Contains("account locked"));
			Assert.False(refused.Sent("GetGameModel"));
		}
		using var game = new GameHost();
		var mini = game.PlayAsNewPlayer();

		var player = game.Server.Current;
		Assert.Equal(player.Id, _.player.playerData.id);
		Assert.Equal(new[] { SystemInfo.deviceUniqueIdentifier }, game.Calls("RegisterId").Single().Cast<string>());
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)game.Calls("Login").Single()[0]);
		Assert.Equal(player.Energy + "/" + _.gameModel.max_spin_number, mini.energyLabel.text);
		Assert.Equal(AccountType.DEVICE, _.GetAccountType());
	}

	[Fact]
	public void SecondStartLogsStraightInAsTheSamePlayer()
	{
		string prefs;
		int id;
		using (var first = new GameHost()) {
			first.PlayAsNewPlayer();
			prefs = first.PrefsDir;
			id = first.Server.Current.Id;
		}
		using var second = new GameHost(prefs);
		second.Server.Players.Clear();
		second.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.Null(second.Window(c => c.welcomeWindow));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)second.Calls("Login").Single()[0]);
	}

	[Fact]
	public void StartWithoutAConnectionReportsItAndLaterCallsStillGoOut()
	{
		using var game = new GameHost();
		game.Server.Stop(); // no connection when the game asks for its texts
		Assert.True(game.RunUntil(() => game.Exceptions.Any(e => e.StackTrace.Contains("GetLocaleAndBundles"))));
		Assert.IsType<ServerError>(game.Exceptions.Single(e => e.StackTrace.Contains("GetLocaleAndBundles")));

		game.Server.Start(game.Server.Port);
		Engine.ApplicationPause(false); // the player comes back to the app once the connection is back
		Assert.True(game.RunUntil(() => game.Sent("UpdateActivityTime"), 300));
	}

	[Fact]
	public void ServerOfAnotherApiVersionShowsTheOldApiModal()
	{
		using var game = new GameHost(serverApiVersion: _.apiVersion + 1);
		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		game.Frames(100);
		game.Tap(modal.actionButton);
		Assert.Equal(_.AppLink, Engine.LastOpenedURL);
	}
}
