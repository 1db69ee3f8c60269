using System;
using System.Collections.Generic;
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
		Assert.Single(chooser.GetComponents<UnlockPetTutorial>());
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
	/// petting, six scripted spins with the food helper, the shop helper, the first purchase and back to the wheel,
	/// the party spin and the party, the gift shop and its gift, and the contest spin and contest. The tutorial goes
	/// no further (nothing sets its contest-helper steps), so the player skips it: the finish goes to the server,
	/// and the next spin too.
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

		// The seventh spin; the player waits and the hand shows on the spin button. The eighth brings the party.
		mini = game.Window(c => c.miniGameWindow).GetComponent<MiniGameWindow>();
		game.Tap(mini.spinButton);
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.EndSpin7, 900));
		var gui = mini.GetComponent<TutorialGui>();
		Assert.False(gui.spinHand.activeSelf);
		Assert.True(game.RunUntil(() => gui.spinHand.activeSelf, 300));
		game.Tap(mini.spinButton);
		Assert.False(gui.spinHand.activeSelf);
		tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
		Assert.Equal(new[] { "Party time", "Throw a party with a friend.", "Go" }, new[] { tw.title.text, tw.description.text, tw.button.text });
		Assert.Equal(MiniGameTutorial.TutorialEnum.PartyHelperPopup, _.tutorialStep);
		game.Tap(tw.button);

		// No friends: the tutorial's party animal is the one row, with the hand on its party button.
		var selector = game.WaitFor<PlayerPartySelector>(c => c.playerPartySelector);
		var row = selector.playerToParty.Single();
		Assert.Equal(new[] { "Maggie", "[icon:coin] 50" }, new[] { row.nameText.text, row.rewardText.text });
		Assert.True(selector.GetComponent<TutorialGui>().handLeftPoint.activeSelf);
		float coins = _.player.SoftCurrency;
		game.Tap(selector.getFirstButtonToParty());
		Assert.Equal(MiniGameTutorial.TutorialEnum.PartyStarted, _.tutorialStep);
		game.WaitFor<PartyWindow>(c => c.partyWindow);
		// The party's music game plays out; its reward is claimed and the hand moves to the gifts button.
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Equal(coins + 50, _.player.SoftCurrency);
		game.Tap(reward.claimButton);
		mini = game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.Equal(MiniGameTutorial.TutorialEnum.ShowGift, _.tutorialStep);
		Assert.True(game.Window(c => c.blende).GetComponent<TutorialGui>().handRightPoint.activeSelf);

		// The gift shop: the tutorial's gift in the timed card, opened card by card, then back to the wheel.
		game.Tap(mini.gifts);
		var shop = game.WaitFor<GiftShop>(c => c.giftShop);
		Assert.Equal(MiniGameTutorial.TutorialEnum.GiftShopOpened, _.tutorialStep);
		game.Tap(shop.giftsContainer.GetComponentsInChildren<TimedCard>().Single());
		var gift = game.WaitFor<GiftWindow>(c => c.giftWindow);
		Assert.Equal(MiniGameTutorial.TutorialEnum.GiftOpened, _.tutorialStep);
		Assert.Equal(new[] { "COINS x350", "PRETTY x1 Cute", "GORGEOUS x1 Elegant Cute" }, game.TapThroughGift(gift));
		Assert.Equal(coins + 50 + 350, _.player.SoftCurrency);
		Assert.Equal(MiniGameTutorial.TutorialEnum.CloseGiftShop, _.tutorialStep);
		Assert.True(game.Window(c => c.blende).GetComponent<TutorialGui>().handLeftPoint.activeSelf);
		game.Tap(shop.back);
		Assert.True(game.RunUntil(() => game.Window(c => c.giftShop) == null && game.Window(c => c.blende) == null, 30));

		// The ninth spin, then the tenth: the contest of the tutorial's pets, judged for the contest reward.
		game.Tap(mini.spinButton);
		Assert.True(game.RunUntil(() => _.tutorialStep == MiniGameTutorial.TutorialEnum.EndSpin9, 900));
		game.Tap(mini.spinButton);
		var contest = game.WaitFor<BeautyContestWindow>(c => c.newBeautyContestWindow);
		coins = _.player.SoftCurrency;
		var pairs = new List<string>();
		for (int i = 0; i < 3; i++) {
			pairs.Add(contest.countText.text + " " + contest.name1.text + " " + contest.name2.text);
			game.Tap(contest.button1);
			game.Tap(contest.next);
		}
		Assert.Equal(new[] { "Vote 1/3 Sophie Jimmy", "Vote 2/3 Kate Bruce", "Vote 3/3 Nick Ann" }, pairs);
		reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Equal(coins + _.gameModel.prices.getBcReward(_.player.Level), _.player.SoftCurrency);
		game.Tap(reward.claimButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.RewardModalPopup) == null, 30));
		Assert.Equal(MiniGameTutorial.TutorialEnum.EndSpin10, _.tutorialStep);

		// The tutorial server answered the spins, the petting, the purchase, the party, the gift and the contest;
		// the server got every step.
		var expected = Enumerable.Range(1, (int)MiniGameTutorial.TutorialEnum.ShopClosed)
			.Concat(new[] { MiniGameTutorial.TutorialEnum.StartSpin7, MiniGameTutorial.TutorialEnum.EndSpin7, MiniGameTutorial.TutorialEnum.StartSpin8, MiniGameTutorial.TutorialEnum.EndSpin8 }.Select(e => (int)e))
			.Concat(Enumerable.Range((int)MiniGameTutorial.TutorialEnum.PartyHelperPopup, 8))
			.Concat(Enumerable.Range((int)MiniGameTutorial.TutorialEnum.StartSpin9, 4))
			.Select(i => i + " " + (MiniGameTutorial.TutorialEnum)i).ToArray();
		Assert.True(game.RunUntil(() => Steps(game, "MiniGameTutorial").Length == expected.Length, 300));
		Assert.Equal(expected, Steps(game, "MiniGameTutorial"));
		var local = new[] { "SpinWheel", "PetThePet", "BuyItemUpgrade", "GetPartyFriends", "PartyHard", "GrantTimedGift", "JudgeBeautyContest" };
		Assert.DoesNotContain(game.Server.GetCalls(), c => local.Contains(c.method));

		// The player skips the rest: the finish goes to the server, whose player data (tutorial finished) the game
		// takes; the skip button goes away and the next spin goes to the server.
		var skip = mini.GetComponent<MiniGameTutorial>().skipTutorial;
		game.Tap(skip);
		Assert.True(game.RunUntil(() => _.player.TutorialFinished, 300));
		Assert.Single(game.Calls("FinishTutorial"));
		lock (game.Server.Sync) Assert.Equal(game.Server.Current.Coins, _.player.SoftCurrency);
		Assert.False(skip.gameObject.activeSelf);
		Assert.Null(mini.GetComponent<MiniGameTutorial>());
		game.Tap(mini.spinButton);
		Assert.True(game.RunUntil(() => game.Sent("SpinWheel") && !mini.wheel.IsWheeling, 900));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void ContestTutorialExplainsTheEmptyEnergyBarThenPointsAtTheShop()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) game.Server.NewPlayer["meters"]["energy"]["value"] = 1; // the model's spin cost: one spin empties the bar
		var mini = PlayPastTutorial(game);
		lock (game.Server.Sync) {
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
