using System.Linq;
using Chui;
using UnityEngine;
using Xunit;

/// <summary>The start: the example's scene against the server stand-in, as a player launches the game.</summary>
public class StartTests
{
	[Fact]
	public void NewPlayerTapsPlayAndReachesTheMiniGame()
	{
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
	public void ServerOfAnotherApiVersionShowsTheOldApiModal()
	{
		using var game = new GameHost(serverApiVersion: _.apiVersion + 1);
		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		game.Frames(100);
		game.Tap(modal.actionButton);
		Assert.Equal(_.AppLink, Engine.LastOpenedURL);
	}
}
