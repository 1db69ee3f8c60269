using System;
using System.Linq;
using Chui;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	/// <summary>A player past the first-play tutorial taps Play and waits for the mini-game window.</summary>
	static MiniGameWindow PlayPastTutorial(GameHost game, bool maxedPet = false)
	{
		PastTutorial(game, maxedPet);
		return game.PlayAsNewPlayer();
	}

	/// <summary>The server's new player has finished the first-play tutorial (and, when maxedPet, maxed out the pet).</summary>
	static void PastTutorial(GameHost game, bool maxedPet)
	{
		lock (game.Server.Sync) {
			game.Server.NewPlayer["tutorialFinished"] = true;
			if (maxedPet) foreach (var part in new[] { "head", "body", "legs", "thingy", "island" }) game.Server.NewPlayer["upgrades"][part + "Level"] = 5;
		}
	}

	/// <summary>The steps of that tutorial the server got, as "step name".</summary>
	static string[] Steps(GameHost game, string tutorial)
	{
		return game.Calls("SendTutorialStep").Where(p => (string)p[2] == tutorial).Select(p => p[0] + " " + p[1]).ToArray();
	}

	/// <summary>The lone tutorial hands on screen showing that pose.</summary>
	static TutorialHand[] Hands(Func<TutorialHand, GameObject> pose)
	{
		return Engine.AllObjects.SelectMany(g => g.GetComponents<TutorialHand>()).Where(h => h.gameObject.activeInHierarchy && pose(h).activeSelf).ToArray();
	}

	[Fact]
	public void NewPetTutorialExplainsOnceAndPointsAtTheShop()
	{
		var game = new GameHost();
		var mini = PlayPastTutorial(game, maxedPet: true);
		var tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
		Assert.Equal(new[] { "New pet", "You can unlock a new pet!", "OK" }, new[] { tw.title.text, tw.description.text, tw.button.text });
		game.Tap(tw.button);
		Assert.True(game.RunUntil(() => Steps(game, "UnlockPetTutorial").Length == 1, 300));
		Assert.Null(game.Window(c => c.tutorialWindow2));
		Assert.Single(Hands(h => h.rightPoint));

		game.Tap(mini.shopButton);
		game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => Steps(game, "UnlockPetTutorial").Length == 2, 300));
		Assert.Equal(new[] { "1 Show hand in mini game", "2 Closet opened" }, Steps(game, "UnlockPetTutorial"));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
		game.Dispose();

		// On the same device the explanation is not shown again: the hand comes at once.
		using var again = new GameHost(game.PrefsDir);
		PastTutorial(again, maxedPet: true);
		again.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.True(again.RunUntil(() => Steps(again, "UnlockPetTutorial").Length == 1, 300));
		Assert.Null(again.Window(c => c.tutorialWindow2));
		Assert.Single(Hands(h => h.rightPoint));
	}

	[Fact]
	public void CheatMenuOpensEveryWindowAndFakesAnUnlock()
	{
		using var game = new GameHost();
		PlayPastTutorial(game);
		var cheat = _.windowManager.OpenWindow(_.WindowsCatalogue.cheatMenu).GetComponent<CheatMenu>();
		game.Frames(1);
		var names = typeof(WindowsCatalogue).GetFields().Select(f => f.Name).ToList();
		// The clones of the hello button, one per catalogue window, laid out by the items grid.
		var buttons = cheat.itemsGrid.GetComponentsInChildren<PetButton>().ToList();
		Assert.Equal(names, buttons.Select(b => b.text));

		game.Tap(buttons.Single(b => b.text == "giftShop"));
		Assert.NotNull(game.WaitFor<GiftShop>(c => c.giftShop));
		Assert.Null(game.Window(c => c.cheatMenu));

		cheat = _.windowManager.OpenWindow(_.WindowsCatalogue.cheatMenu).GetComponent<CheatMenu>();
		game.Frames(1);
		game.Tap(cheat.Purchased);
		var popup = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal("Unlock Yeti?", popup.content.GetComponent<TextContent>().text);
		game.Tap(popup.actionButton);
		Assert.True(game.RunUntil(() => _.windowManager.GetOpenedWindowsCount() == 1 && game.Window(c => c.miniGameWindow) != null, 300));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void UnlockPetTutorialPointsAtTheUnlockButtonAndReportsTheTap()
	{
		using var game = new GameHost();
		PlayPastTutorial(game, maxedPet: true);
		game.Tap(game.WaitFor<TutorialWindow>(c => c.tutorialWindow2).button);
		var cheat = _.windowManager.OpenWindow(_.WindowsCatalogue.cheatMenu).GetComponent<CheatMenu>();
		game.Frames(1);
		game.Tap(cheat.itemsGrid.GetComponentsInChildren<PetButton>().Single(b => b.text == "petChooserWindow"));
		var chooser = game.WaitFor<PetChooserWindow>(c => c.petChooserWindow);
		// The owned pet comes first (its unlock button hidden); the next one is the pet to unlock.
		Assert.True(game.RunUntil(() => !chooser.unlockButton.activeInHierarchy, 300));
		var tutorial = chooser.GetComponents<UnlockPetTutorial>().Single();
		game.Tap(chooser.rightArrow);
		game.Frames(1);
		Assert.Single(Hands(h => h.topRight));
		game.Tap(chooser.unlockButton);
		Assert.True(game.RunUntil(() => Steps(game, "UnlockPetTutorial").Contains("3 Unlock clicked"), 300));
		game.Frames(1);
		Assert.Empty(Hands(h => h.topRight));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	/// <summary>
	/// A new player plays the first-play tutorial from its start as far as the game's code leads it: the fun bar,
	/// petting, six scripted spins with the food helper, the shop helper, the first purchase and back to the wheel.
	/// </summary>
	[Fact]
	public void FirstPlayTutorialRunsOnTheTutorialServerAndReportsEachStep()
	{
		using var game = new GameHost();
		var mini = game.PlayAsNewPlayer();
		var tutorial = mini.GetComponent<MiniGameTutorial>();
		Assert.IsType<TutorialFakeServer>(_.endpoints);

		var tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
		Assert.Equal(new[] { "Fun", "This bar shows how much fun your pet has.", "Next" }, new[] { tw.title.text, tw.description.text, tw.button.text });
		var blende = game.Window(c => c.blende).GetComponent<TutorialGui>();
		Assert.True(blende.handLeftPoint.activeSelf);
		game.Tap(tw.button);
		Assert.Equal("Pet your pet", game.WaitFor<TutorialWindow>(c => c.tutorialWindow).title.text);
		Assert.True(blende.handTap.activeSelf);
		game.Tap(tutorial.glaskuCatcher);

		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.TutorialBundleLoaded, 600));
		Assert.Equal("Spin the wheel", game.WaitFor<TutorialWindow>(c => c.tutorialWindow).title.text);
		blende = game.Window(c => c.blende).GetComponent<TutorialGui>();
		Assert.True(blende.handLeftPoint.activeSelf);
		// Six spins; the fifth brings food, whose helper the player confirms.
		while (_.tutorialStep != MiniGameTutorial.TutorialEnum.EndSpin6) {
			game.Tap(mini.spinButton);
			Assert.True(game.RunUntil(() => _.tutorialStep.ToString().StartsWith("End") || _.tutorialStep == MiniGameTutorial.TutorialEnum.ShowFoodHelper, 900), "spin stuck at " + _.tutorialStep);
			if (_.tutorialStep == MiniGameTutorial.TutorialEnum.ShowFoodHelper) {
				tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
				Assert.Equal(new[] { "Feed your pet", "Feed" }, new[] { tw.title.text, tw.button.text });
				game.Tap(tw.button);
			}
		}

		// Once the coins have landed, the hand points at the shop; the first item is bought and the shop left.
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.OpenShopHelper, 900));
		Assert.True(game.Window(c => c.blende).GetComponent<TutorialGui>().handRightPoint.activeSelf);
		game.Tap(mini.shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.ShopOpened, 300));
		game.Tap(closet.shopBottom.GetComponent<ShopBottomCloset>().ballon.items[0]);
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.ItemBought, 300));
		Assert.True(game.RunUntil(() => game.Window(c => c.blende).GetComponent<TutorialGui>().handLeftPoint.activeSelf, 120));
		game.Tap(closet.quitButton);
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.StartSpin7 && game.Window(c => c.miniGameWindow) != null, 300));

		// The tutorial server answered the spins, the petting and the purchase; the server got every step.
		var expected = Enumerable.Range(1, (int)MiniGameTutorial.TutorialEnum.ShopClosed).Select(i => i + " " + (MiniGameTutorial.TutorialEnum)i).Append("26 StartSpin7").ToArray();
		Assert.True(game.RunUntil(() => Steps(game, "MiniGameTutorial").Length == expected.Length, 300));
		Assert.Equal(expected, Steps(game, "MiniGameTutorial"));
		Assert.False(game.Sent("SpinWheel") || game.Sent("PetThePet") || game.Sent("BuyItemUpgrade"));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void ContestTutorialExplainsTheEmptyEnergyBarThenPointsAtTheShop()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) game.Server.NewPlayer["meters"]["energy"]["value"] = 1; // the model's spin cost: one spin empties the bar
		var mini = PlayPastTutorial(game);
		lock (game.Server.Sync) {
			game.Server.StartBcTutorial = true;
			// The wheel stops on small coins (the model gives every other part no chance).
			foreach (System.Text.Json.Nodes.JsonObject part in game.Server.Model["settings"]["wheel_parts"].AsArray())
				part["probability"] = (string)part["action_id"] == "sc1" ? 1 : 0;
		}
		game.Tap(mini.spinButton);
		var tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
		Assert.Equal(new[] { "Out of energy", "Energy comes back with time.", "OK" }, new[] { tw.title.text, tw.description.text, tw.button.text });
		var blende = game.Window(c => c.blende).GetComponent<TutorialGui>();
		Assert.True(blende.handLeftPoint.activeSelf);
		game.Tap(tw.button);
		Assert.Null(game.Window(c => c.tutorialWindow2));
		Assert.False(blende.handLeftPoint.activeSelf);
		Assert.True(blende.handRightPoint.activeSelf);
		Assert.True(game.RunUntil(() => Steps(game, "SendPetTutorial").Length == 2, 300));
		Assert.Equal(new[] { "1 ShowEnergy", "2 ShowShop" }, Steps(game, "SendPetTutorial"));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}
}
