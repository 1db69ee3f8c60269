using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MiniGameTests
{
	static void NoErrors(GameHost game) { Assert.True(game.Exceptions.Count == 0, string.Join("\n\n", game.Exceptions)); }

	/// <summary>Changes the logged-in player's data on the server.</summary>
	static void OnServer(GameHost game, Action<GameServer.Player> change)
	{
		lock (game.Server.Sync) change(game.Server.Current);
	}

	/// <summary>The player's data as the game gets it from the server.</summary>
	static PlayerData Fetch(GameHost game)
	{
		PlayerData pd = null;
		_.endpoints.GetPlayerData(d => pd = d);
		Assert.True(game.RunUntil(() => pd != null));
		return pd;
	}

	[Fact]
	public void TheWindowShowsThePlayersMetersAndMovesThemWithNewData()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["meters"]["softCurrency"]["value"] = 120);
		Assert.Equal("80%", mini.food.label.text);
		Assert.Equal("80%", mini.play.label.text);
		Assert.Equal("20/20", mini.energyLabel.text);
		Assert.Matches(@"^\+1 in 09:5\d$", mini.energyDescriptionLabel.text); // the model's refill of one spin in ten minutes, counting down
		Assert.Equal("120", mini.softCurrency.text);
		Assert.Equal("0", mini.starLabel.text);
		Assert.Equal("5", mini.shopNotifications.text); // four 100-coin upgrades and the free skin; not the 150-coin island

		OnServer(game, p => { p.Food = 40; p.Play = 60; p.Energy = 15; p.Coins = 900; p.Data["stars"] = 3; p.NextTick["food"] = DateTime.UtcNow.AddSeconds(1); });
		_.UpdatePlayerData(Fetch(game));
		int asked = game.Calls("GetPlayerData").Count;
		game.Frames(20);
		Assert.Equal("40%", mini.food.label.text);
		Assert.Equal("60%", mini.play.label.text);
		Assert.Equal("15/20", mini.energyLabel.text);
		Assert.Equal("900", mini.softCurrency.text);
		Assert.Equal("3", mini.starLabel.text);

		Assert.True(game.RunUntil(() => game.Calls("GetPlayerData").Count > asked, 90), "the food timer ran out but no player data was asked for");
		NoErrors(game);
	}

	/// <summary>The wheel's next stop: the server's model gives every other part no chance.</summary>
	static void NextSpinLandsOn(GameHost game, string action)
	{
		lock (game.Server.Sync)
			foreach (JsonObject part in game.Server.Model["settings"]["wheel_parts"].AsArray())
				part["probability"] = (string)part["action_id"] == action ? 1 : 0;
	}

	/// <summary>The player taps Spin and waits until the wheel has stopped on the server's answer.</summary>
	static void Spin(GameHost game, MiniGameWindow mini)
	{
		int spins = game.Calls("SpinWheel").Count;
		game.Tap(mini.spinButton);
		Assert.True(game.RunUntil(() => game.Calls("SpinWheel").Count > spins && !mini.wheel.IsWheeling, 300), "the wheel did not stop; game exceptions: " + string.Join("\n", game.Exceptions));
	}

	[Fact]
	public void TheWheelStopsOnTheServersActionAndMovesCoinsAndFood()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["meters"]["food"]["value"] = 50);

		NextSpinLandsOn(game, "sc2");
		Spin(game, mini);
		Assert.Equal(525, game.Server.Current.Coins); // the model's medium wheel prize at the first level
		Assert.True(game.RunUntil(() => mini.softCurrency.text == "525", 120), "coins show " + mini.softCurrency.text);
		Assert.Equal("19/20", mini.energyLabel.text);

		NextSpinLandsOn(game, "food");
		Spin(game, mini);
		Assert.Equal(70, game.Server.Current.Food);
		Assert.True(game.RunUntil(() => mini.food.label.text == "70%", 120), "food shows " + mini.food.label.text);
		Assert.Equal("18/20", mini.energyLabel.text);
		Assert.Equal(2, game.Calls("SpinWheel").Count);

		// Out of energy, a tap while the menu is out hides it and offers the gift shop; the button still answers after.
		OnServer(game, p => p.Energy = 0);
		_.UpdatePlayerData(Fetch(game));
		mini.menu.ShowOrHide();
		for (int time = 1; time <= 2; time++) {
			game.Tap(mini.spinButton);
			_.windowManager.CloseWindow(game.WaitFor<GiftShop>(c => c.giftShop).gameObject);
			Assert.True(game.RunUntil(() => game.Window(c => c.giftShop) == null, 30));
		}
		NoErrors(game);
	}

	[Fact]
	public void APartySpinStartsThePartyAndAContestSpinOpensTheContestWithTheReplysContestants()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();

		NextSpinLandsOn(game, "party");
		Spin(game, mini);
		Assert.True(game.RunUntil(() => game.Window(c => c.fbInviteFriendsPopup) != null, 120)); // not logged in: Facebook first
		Assert.True(game.Sent("GetPartyFriends"));
		game.Tap(game.Window(c => c.fbInviteFriendsPopup).GetComponent<FbInviteFriendsPopup>().cancelButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.playerPartySelector) != null, 120));
		_.windowManager.CloseWindow(game.Window(c => c.playerPartySelector));

		NextSpinLandsOn(game, "bc");
		Spin(game, mini);
		var contest = game.WaitFor<BeautyContestWindow>(c => c.newBeautyContestWindow);
		var names = game.Server.Model["fakepets"].AsArray().Select(f => (string)f["name"]).ToList();
		Assert.Contains(contest.name1.text, names);
		Assert.Contains(contest.name2.text, names);
		NoErrors(game);
	}

	[Fact]
	public void AFailedSpinShowsTheServerErrorModal()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		OnServer(game, p => p.Energy = 0); // the server refuses the spin that the game still allows
		mini.wheel.wheel.GetComponentInChildren<Wheel>().startClip.length = 1; // the refusal comes while the wheel starts

		game.Tap(mini.spinButton);
		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal("Something went wrong. Try again.", modal.content.GetComponent<Chui.TextContent>().text);
		Assert.True(game.Sent("SpinWheel"));
		game.Frames(45);
		game.Tap(modal.actionButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.modalPopup) == null, 30));
		Assert.False(mini.wheel.IsWheeling); // the spin is over
		Assert.False(mini.petButton.isDisabled); // and the ranking button answers again
		Assert.DoesNotContain(Engine.AllObjects, g => g.name == "kolo_loop"); // the wheel's loop sound stopped
		NoErrors(game);
	}

	[Fact]
	public void WithoutEnergyTheWheelOpensTheGiftShopAndAfterItTheFacebookUpsell()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["meters"]["energy"]["value"] = 0);

		for (int time = 1; time <= 2; time++) {
			game.Tap(mini.spinButton);
			var shop = game.WaitFor<GiftShop>(c => c.giftShop);
			Assert.Equal("noEnergyWheel", shop.openingMethod);
			Assert.True(game.RunUntil(() => shop.cardsContainer.transform.childCount > 0, 120)); // the player looks at the cards
			game.Tap(shop.back);
			var fb = game.WaitFor<FbInviteFriendsPopup>(c => c.fbInviteFriendsPopup);
			Assert.Null(game.Window(c => c.giftShop));
			game.Tap(fb.cancelButton);
			game.Frames(2);
			// "Other ways" to invite come with the first Facebook popup and every fifth after it.
			Assert.Equal(time == 1, game.Window(c => c.inviteOtherWaysPopup) != null);
			if (time == 1) _.windowManager.CloseWindow(game.Window(c => c.inviteOtherWaysPopup));
		}
		Assert.False(game.Sent("SpinWheel"));
		NoErrors(game);
	}

	[Fact]
	public void ALoggedInPlayerWithoutEnergyIsOfferedTheFriendSelectorAfterTheGiftShop()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["meters"]["energy"]["value"] = 0, facebook: true);

		game.Tap(mini.spinButton);
		var shop = game.WaitFor<GiftShop>(c => c.giftShop);
		Assert.True(game.RunUntil(() => shop.cardsContainer.transform.childCount > 0, 120));
		game.Tap(shop.back);
		game.WaitFor<MultiFriendSelector>(c => c.multiFriendSelector);
		Assert.Null(game.Window(c => c.fbInviteFriendsPopup));
		NoErrors(game);
	}

	[Fact]
	public void PettingThePetSendsPlayForATapAndSwipeForAStrokeAndMovesThePlayMeter()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();
		var catcher = mini.GetComponentInChildren<PetPetterCatcher>(true).gameObject;

		game.Tap(catcher);
		Assert.True(game.RunUntil(() => game.Sent("PetThePet")));
		Assert.Equal("play", game.Calls("PetThePet")[0][0]);
		Assert.True(game.RunUntil(() => mini.play.label.text == "90%", 300), "play shows " + mini.play.label.text); // the model's play_fun

		var at = catcher.transform.position;
		Chui.Touch.Begin(catcher, at);
		game.Frames(10); // a stroke: the finger moves over the pet for a third of a second
		Chui.Touch.Move(catcher, at + new Vector3(1, 0, 0));
		Chui.Touch.End(catcher, at + new Vector3(2, 0, 0));
		Assert.True(game.RunUntil(() => game.Calls("PetThePet").Count == 2));
		Assert.Equal("swipe", game.Calls("PetThePet")[1][0]);
		Assert.True(game.RunUntil(() => mini.play.label.text == "93%", 300), "play shows " + mini.play.label.text); // the model's stroke_fun
		Assert.Equal(93, game.Server.Current.Play);

		game.Frames(90); // the stroke's animation ends
		OnServer(game, p => p.Coins = 777);
		game.Tap(catcher);
		_.windowManager.CloseWindow(mini.gameObject); // the player leaves before the reply comes
		Assert.True(game.RunUntil(() => game.Calls("PetThePet").Count == 3 && _.player.SoftCurrency == 777), "the reply's player data was not kept");
		NoErrors(game);
	}

	[Fact]
	public void AHungryPetIsDirtyShowsItsSadCountdownAndAsksForFoodThenPlay()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["meters"]["food"]["value"] = 20); // at the model's sad threshold
		var pet = _.petInstance;
		var mood = pet.GetComponent<PetBehaviour>();
		var dirt = pet.GetComponent<PetMaterialsContainer>().materials[0].bodyMat;
		Assert.Equal(1, dirt.GetFloat("_Dirt"));
		Assert.True(mood.sadLabel.gameObject.activeSelf);
		Assert.True(mood.sadTime.gameObject.activeSelf);
		Assert.Equal("00:06", mood.sadTime.text); // seven seconds to the first sign, counting down

		var animator = pet.GetComponent<Animator>();
		Assert.True(game.RunUntil(() => animator.triggerHistory.Contains("Hungry"), 300));
		Assert.True(game.RunUntil(() => animator.triggerHistory.Contains("Bored"), 700));

		OnServer(game, p => p.Food = 60);
		_.UpdatePlayerData(Fetch(game));
		game.Frames(20);
		Assert.False(mood.sadLabel.gameObject.activeSelf);
		Assert.Equal("60%", mini.food.label.text);
		NoErrors(game);
	}

	/// <summary>Closes the gift shop with its back button once its cards are on show.</summary>
	static void CloseGiftShop(GameHost game, GiftShop shop)
	{
		Assert.True(game.RunUntil(() => shop.cardsContainer.transform.childCount > 0, 120));
		game.Tap(shop.back);
		Assert.True(game.RunUntil(() => game.Window(c => c.giftShop) == null, 30));
	}

	[Fact]
	public void TheMainScreensButtonsOpenTheGiftShopTheRankingAndTheOutfitPreview()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();

		game.Tap(mini.addEnergyButton);
		var shop = game.WaitFor<GiftShop>(c => c.giftShop);
		Assert.Equal("energyBarButton", shop.openingMethod);
		CloseGiftShop(game, shop);

		game.Tap(mini.gifts);
		CloseGiftShop(game, game.WaitFor<GiftShop>(c => c.giftShop));

		game.Tap(mini.petButton);
		game.WaitFor<RankingMenu>(c => c.rankingMenu);
		_.windowManager.CloseWindow(game.Window(c => c.rankingMenu));

		game.Tap(mini.customize);
		game.WaitFor<ChooseClothesWindow>(c => c.chooseClothesWindow);
		Assert.True(game.RunUntil(() => game.Window(c => c.miniGameWindow) == null, 30));
		NoErrors(game);
	}

	[Fact]
	public void TheShopButtonOpensTheClosetOnTheFirstCategoryWithAnAffordableUpgradeOnce()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => d["upgrades"]["headLevel"] = 5); // heads are at the top level
		game.Tap(mini.shopButton);
		game.Tap(mini.shopButton); // a second tap while the first waits for the server
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		game.Frames(10);
		Assert.Equal(1, _.windowManager.GetOpenedWindowsCount()); // one closet, and the mini-game window closed
		var buttons = closet.categoryHolder.categoryButtons;
		Assert.Equal(Color.white, buttons[(int)Closet.ClosetCategories.Clothes].GetComponent<Chui.AnchoredWidget>().color);
		Assert.Equal(0.5f, buttons[(int)Closet.ClosetCategories.Heads].GetComponent<Chui.AnchoredWidget>().color.a);
		NoErrors(game);
	}

	[Fact]
	public void ThePetAnswersWhatItHearsInItsTalkCloudAndTellsTheServer()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();

		mini.OnSpoken("What a sunny day"); // no word the pet knows
		game.Frames(5);
		Assert.False(game.Sent("SayHello"));

		mini.OnSpoken("Hello, kitty!");
		Assert.True(mini.talkCloud.activeSelf);
		Assert.Equal("Hello!", mini.talkText.text); // the model's answer to "hello", in the player's language
		Assert.False(mini.talkButton.gameObject.activeSelf);
		Assert.True(game.RunUntil(() => game.Sent("SayHello")));
		Assert.True(game.RunUntil(() => !mini.talkCloud.activeSelf, 200)); // the cloud goes after five seconds
		Assert.NotNull(game.Server.Current.LastHello);
		NoErrors(game);
	}

	[Fact]
	public void TheRateUsPromptComesAfterTheFourthBoughtItemOnly()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(d => { d["upgrades"]["headLevel"] = 2; d["upgrades"]["bodyLevel"] = 1; });

		mini.AnimatePetAfterPurchase(); // the third item: no prompt
		Assert.True(game.RunUntil(() => _.petInstance.GetComponent<Animator>().triggerHistory.Contains("Happy"), 60));
		game.Frames(30);
		Assert.Null(game.Window(c => c.rateUsPopup));

		_.player.playerData.upgrades.legsLevel = 1; // the fourth, as the shop's purchase leaves the player's data
		mini.AnimatePetAfterPurchase();
		Assert.True(game.RunUntil(() => game.Window(c => c.rateUsPopup) != null, 90));
		NoErrors(game);
	}

	[Fact]
	public void AfterAPartyTheRewardPopupShowsTheCoinsAndItsClaimClosesIt()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial();

		mini.AnimateTransitionFromParty(40f);
		Assert.False(mini.gui.activeSelf); // hidden until the popup is up
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Equal("40", reward.rewardRow.GetComponentInChildren<PetTextContent>(true).text);
		Assert.False(reward.shareButton.gameObject.activeSelf); // not logged in to Facebook: nothing to share
		game.Tap(reward.claimButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.RewardModalPopup) == null, 30));
		NoErrors(game);
	}
}
