using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ContestTests
{
	/// <summary>A player past the first-play tutorial, owning the given items, reaches the mini-game.</summary>
	static MiniGameWindow PlayPastTutorial(GameHost game, params int[] items)
	{
		return game.PlayPastTutorial(p => { foreach (var id in items) p["sharedItems"][id.ToString()] = 1; });
	}

	/// <summary>The wheel stops on the contest.</summary>
	static void WheelLandsOnContest(GameHost game)
	{
		lock (game.Server.Sync)
			foreach (JsonObject part in game.Server.Model["settings"]["wheel_parts"].AsArray())
				part["probability"] = (string)part["action_id"] == "bc" ? 1 : 0;
	}

	/// <summary>The fake pets of the server's model (ids -1, -2, ... in this order) by name.</summary>
	static List<string> FakeNames(GameHost game)
	{
		lock (game.Server.Sync) return game.Server.Model["fakepets"].AsArray().Select(f => (string)f["name"]).ToList();
	}

	/// <summary>The wheel stops on the contest and the contest window opens with its first pair.</summary>
	static BeautyContestWindow SpinToContest(GameHost game)
	{
		WheelLandsOnContest(game);
		var mini = PlayPastTutorial(game);
		game.Tap(mini.wheel.spin);
		return game.WaitFor<BeautyContestWindow>(c => c.newBeautyContestWindow);
	}

	[Fact]
	public void WheelContestVotesOnEachPairSendsTheScoresAndShowsTheReward()
	{
		using var game = new GameHost();
		var bc = SpinToContest(game);
		var fakes = FakeNames(game);
		Assert.Contains(bc.topic.text, new[] { "Cutest pet", "Gala night", "Sporty pet" });
		Assert.Equal("Vote 1/3", bc.countText.text);
		Assert.Contains(bc.name1.text, fakes);
		Assert.Contains(bc.name2.text, fakes);
		// Next does nothing before the pair's vote.
		game.Tap(bc.next);
		Assert.Equal("Vote 1/3", bc.countText.text);

		// One vote per pair: the second tap on pair one is not counted.
		game.Tap(bc.button3);
		game.Tap(bc.button1);
		// Other players' pets can be invited.
		game.Tap(bc.invite1);
		Assert.True(game.RunUntil(() => game.Sent("InviteFriend"), 100));
		Assert.Equal(-(fakes.IndexOf(bc.name1.text) + 2), Convert.ToInt32(game.Calls("InviteFriend").Single()[0]));
		game.Tap(bc.next);
		Assert.Equal("Vote 2/3", bc.countText.text);
		Assert.Contains(bc.name1.text, fakes);
		game.Tap(bc.button1);
		game.Tap(bc.next);
		Assert.Equal("Vote 3/3", bc.countText.text);
		game.Tap(bc.button5);
		game.Tap(bc.next);

		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Equal(new List<object> { new List<object> { 2L, 0L, 4L } }, game.Calls("JudgeBeautyContest").Single());
		Assert.Null(game.Window(c => c.newBeautyContestWindow));
		double coins;
		lock (game.Server.Sync) coins = game.Server.Current.Coins;
		Assert.True(coins > 500);
		Assert.Equal(_.lockit.Get("number", _.language, (int)coins - 500), reward.rewardRow.GetComponentInChildren<PetTextContent>(true).text);
		Assert.Equal((int)coins, (int)_.player.SoftCurrency);
		game.Tap(reward.claimButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.RewardModalPopup) == null, 30));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void TheRewardsSendButtonOpensMyPetsWhoseContestListQuitsBackToIt()
	{
		using var game = new GameHost();
		var bc = SpinToContest(game);
		for (int i = 0; i < 3; i++) { game.Tap(bc.button1); game.Tap(bc.next); }
		game.Tap(game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup).sendButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => closet.petsInBc != null, 300));
		Assert.Equal(Closet.ClosetType.ClosetMyPets, closet.currentState);
		game.Tap(closet.bigBottomRightButton);
		game.Tap(game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow).quitButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.joinBeautyContestWindow) == null, 30));
		Assert.True(closet.gui.activeSelf);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void ZoomVisitsTheContestantsPetOnItsIslandAndBackCloses()
	{
		using var game = new GameHost();
		var bc = SpinToContest(game);
		var fakes = FakeNames(game);
		JsonObject fake;
		lock (game.Server.Sync) fake = (JsonObject)game.Server.Model["fakepets"][fakes.IndexOf(bc.name2.text)].DeepClone();

		game.Tap(bc.zoom2);
		var visit = game.WaitFor<VisitFriendWindow>(c => c.visitFriendWindow);
		Assert.Equal(bc.name2.text, visit.playerName.text);
		Assert.False(visit.friendsLabel.gameObject.activeSelf);
		Assert.Equal((string)fake["pet"], visit.pet.GetComponentInChildren<PetInfo>().petName);
		Assert.Equal("island_" + (int)fake["clothes"]["island"] + "(Clone)", visit.island.transform.GetChild(0).name);

		game.Tap(visit.backButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.visitFriendWindow) == null, 30));
		Assert.NotNull(game.Window(c => c.newBeautyContestWindow));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	/// <summary>The player owns the cat (its upgrades maxed) and the dog; the bunny is the next pet to unlock.</summary>
	static void OwnsCatAndDog(JsonObject player)
	{
		player["clothes"]["dog"] = player["clothes"]["cat"].DeepClone();
		player["ownedPets"] = 1;
		foreach (var k in new[] { "head", "body", "legs", "thingy", "island" }) player["upgrades"][k + "Level"] = 5;
	}

	static string ShownPet() { return _.petInstance.GetComponent<PetInfo>().petName; }

	[Fact]
	public void PetChooserPagesThroughPetsWithTheirContestTimeAndOpensTheContestList()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) OwnsCatAndDog(game.Server.NewPlayer);
		PlayPastTutorial(game);
		lock (game.Server.Sync) game.Server.Current.InContest.Add(("dog", 1, DateTime.UtcNow.AddHours(2)));
		_.windowManager.OpenWindow(_.WindowsCatalogue.petChooserWindow);
		var chooser = game.WaitFor<PetChooserWindow>(c => c.petChooserWindow);
		Assert.True(game.RunUntil(() => _.petInstance != null && chooser.transform.GetComponentsInChildren<PetInfo>().Length > 0, 300));
		Assert.True(game.Sent("GetPetsInBC") && game.Sent("CheckIfAbleToUnlockPet"));
		var choose = chooser.chooseButton.GetComponent<Button>();

		Assert.Equal("cat", ShownPet());
		Assert.False(chooser.isInContestWindow.activeSelf);
		Assert.False(choose.isDisabled);

		game.Tap(chooser.rightArrow);
		Assert.Equal("dog", ShownPet());
		Assert.True(chooser.isInContestWindow.activeSelf);
		Assert.Matches(@"^In contest: 01:59:\d\d$", chooser.isInContestWindow.GetComponentInChildren<PetTextContent>().text);
		Assert.True(choose.isDisabled);

		game.Tap(chooser.rightArrow);
		Assert.Equal("bunny", ShownPet());
		Assert.False(chooser.isInContestWindow.activeSelf);
		Assert.True(chooser.unlockButton.activeSelf);
		Assert.False(chooser.unlockButton.GetComponent<Button>().isDisabled);
		Assert.True(choose.isDisabled);

		game.Tap(chooser.rightArrow);
		Assert.Equal("cat", ShownPet());
		game.Tap(chooser.leftArrow);
		Assert.Equal("bunny", ShownPet());
		game.Tap(chooser.leftArrow);
		game.Tap(chooser.leftArrow);
		Assert.Equal("cat", ShownPet());

		game.Tap(choose);
		var join = game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow);
		Assert.True(game.RunUntil(() => join.content.transform.childCount == 3, 300));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void PetChooserOpensTheShopAndTheRankingForTheShownPet()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) OwnsCatAndDog(game.Server.NewPlayer);
		PlayPastTutorial(game);
		_.windowManager.OpenWindow(_.WindowsCatalogue.petChooserWindow);
		var chooser = game.WaitFor<PetChooserWindow>(c => c.petChooserWindow);
		Assert.True(game.RunUntil(() => _.petInstance != null && _.petInstance.transform.parent == chooser.pet.transform, 300)); // the pets have arrived
		game.Tap(chooser.rightArrow);
		game.Tap(chooser.shopButton);
		game.WaitFor<UpgradeShop>(c => c.upgradeShopWindow);
		game.Tap(chooser.ranking);
		game.WaitFor<RankingMenu>(c => c.rankingMenu);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	/// <summary>Seconds to the end of a contest period as the server counts it: a day, or a week for a long contest.</summary>
	static int PeriodLeft(bool week)
	{
		long period = week ? 7 * 86400 : 86400;
		return (int)(period - DateTimeOffset.UtcNow.ToUnixTimeSeconds() % period);
	}

	/// <summary>The contests in the join window, top down.</summary>
	static List<BeautyContestTopic> Contests(JoinBeautyContestWindow join)
	{
		return Enumerable.Range(0, join.content.transform.childCount).Select(i => join.content.transform.GetChild(i).GetComponent<BeautyContestTopic>()).ToList();
	}

	/// <summary>From the closet (opened with the mini-game's shop button) the player taps the contest button and waits for the listed contests.</summary>
	static (Closet, JoinBeautyContestWindow) OpenContestList(GameHost game, MiniGameWindow mini)
	{
		game.Tap(mini.shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => closet.petsInBc != null, 300));
		game.Tap(closet.joinBcButton.GetComponentInChildren<PetButton>());
		var join = game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow);
		Assert.True(game.RunUntil(() => join.content.transform.childCount == 3, 300));
		return (closet, join);
	}

	[Fact]
	public void JoinWindowListsTheContestsInOrderAndSendsOnlyAPetMeetingTheRequirements()
	{
		using var game = new GameHost();
		// A cute pretty head and a sporty pretty body: enough for the cute and the sporty contest, not for the gala.
		var mini = PlayPastTutorial(game, 24, 37);
		var (closet, join) = OpenContestList(game, mini);
		var contests = Contests(join);

		// The easy contest first, then the long one, then the rest by time left.
		Assert.Equal(new[] { "Cutest pet", "Gala night", "Sporty pet" }, contests.Select(c => c.topic.text));
		Assert.Contains(contests[0].timeLeft.text, new[] { PeriodLeft(false) + 1, PeriodLeft(false) }.Select(t => Utilities.SecondsToCuteDate(t)));
		Assert.Contains(contests[1].timeLeft.text, new[] { PeriodLeft(true) + 1, PeriodLeft(true) }.Select(t => Utilities.SecondsToCuteDate(t)));
		Assert.Contains(join.nextContestTime.text, new[] { PeriodLeft(false) + 1, PeriodLeft(false) }.Select(t => "Next contest in " + Utilities.SecondsToCuteDate(t)));

		game.Tap(contests[1].sendButton);
		var popup = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal("Requirements not met", popup.content.GetComponent<Chui.TextContent>().text);
		game.Tap(popup.actionButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.modalPopup) == null, 30));
		Assert.NotNull(game.Window(c => c.joinBeautyContestWindow));

		game.Tap(contests[0].sendButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.joinBeautyContestWindow) == null, 30));
		game.Frames(3);
		Assert.Equal(Closet.ClosetType.ClosetBeforeBc, closet.currentState);
		Assert.Equal("Cutest pet", closet.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().bcTitle.text);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	/// <summary>The item ids the closet's scroll shows.</summary>
	static int[] ShownItems(Closet closet)
	{
		return closet.masterScroll.manager.managedItems.Select(d => ((ItemScrollData)d.currentData).shareItemId).Where(id => id > 0).ToArray();
	}

	/// <summary>The player taps the item's tile in the closet's scroll.</summary>
	static void TapItem(GameHost game, Closet closet, int id)
	{
		game.Tap(closet.masterScroll.manager.managedItems.First(d => ((ItemScrollData)d.currentData).shareItemId == id).GetComponentInChildren<ItemScrollElement>());
	}

	/// <summary>The contest header's requirement rows shown, in order.</summary>
	static List<BCRequierment> Requirements(Closet closet)
	{
		return closet.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().requirements.Where(r => r.activeSelf).Select(r => r.GetComponentInChildren<BCRequierment>()).ToList();
	}

	[Fact]
	public void ClosetDressesThePetForTheContestSendsItsPhotoAndPicksTheNextFreePet()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) OwnsCatAndDog(game.Server.NewPlayer);
		// Two pretty heads (one cute, one cool) and pretty cute shoes.
		var mini = PlayPastTutorial(game, 24, 60, 62);
		var (closet, join) = OpenContestList(game, mini);
		game.Tap(Contests(join)[0].sendButton);
		game.Frames(3);

		// The cute contest's stage, with the cat on it, and its requirements: a cute item and two pretty ones, none worn yet.
		Assert.Equal("cute", closet.GetComponentInChildren<ChangeBcStage>().name.Replace("(Clone)", ""));
		Assert.Equal("petCenter_pos", _.petInstance.transform.parent.name);
		Assert.Equal("cat", ShownPet());
		var reqs = Requirements(closet);
		Assert.Equal(new[] { "Cute", "0/1", "0/2" }, new[] { reqs[0].name.text, reqs[0].numbersTexts.text, reqs[1].numbersTexts.text });

		// Sending now: the unmet requirements blink, nothing is sent.
		game.Tap(closet.bigBottomRightButton);
		game.Frames(3);
		Assert.Equal(new[] { "blink" }, reqs[0].GetComponent<Animator>().triggerHistory);
		Assert.Equal(new[] { "blink" }, reqs[1].GetComponent<Animator>().triggerHistory);
		Assert.False(game.Sent("JoinBeautyContest"));

		// The cute filter narrows the heads to the cute one; the cat puts it on, then the cute shoes.
		Assert.Equal(new[] { 24, 60 }, ShownItems(closet).OrderBy(x => x));
		game.Tap(reqs[0]);
		Assert.Equal(new[] { 24 }, ShownItems(closet));
		TapItem(game, closet, 24);
		game.Tap(reqs[0]);
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Shoes]);
		TapItem(game, closet, 62);
		game.Frames(3);
		Assert.Equal(new[] { "2/1", "2/2" }, reqs.Select(r => r.numbersTexts.text));
		Assert.True(reqs.All(r => r.checkboxOn.activeSelf));

		// Sent: the photo, the participation reward, then the dog (the next free pet) is dressed.
		game.Tap(closet.bigBottomRightButton);
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		var join1 = game.Calls("JoinBeautyContest").Single();
		Assert.Equal(new object[] { 1L, "cat" }, join1.Take(2));
		Assert.NotEmpty(Convert.FromBase64String((string)join1[2]));
		Assert.Equal(new[] { 24L, 62L }, new[] { "head", "legs" }.Select(k => (long)GameServer.Server.Num(game.Server.Current.Clothes("cat")[k])));
		Assert.Equal("50", reward.rewardRow.GetComponentInChildren<PetTextContent>(true).text);
		game.Tap(reward.claimButton);
		game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow);
		game.Frames(3);
		Assert.Equal("dog", ShownPet());
		Assert.Equal(0, closet.clothesModel.head); // the dog's own outfit, not the cat's
		Assert.Equal(550, _.player.SoftCurrency);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	/// <summary>The steps of the contest tutorial the server got, as "step name".</summary>
	static string[] BcSteps(GameHost game)
	{
		return game.Calls("SendTutorialStep").Where(p => (string)p[2] == "SendPetTutorial").Select(p => p[0] + " " + p[1]).ToArray();
	}

	[Fact]
	public void ContestTutorialFromTheSpinLeadsThroughTheClosetToSendingThePetInTheTutorialContest()
	{
		using var game = new GameHost();
		var mini = game.PlayPastTutorial(p => p["meters"]["energy"]["value"] = 1); // the model's spin cost: one spin empties the bar
		lock (game.Server.Sync) {
			// The wheel stops on small coins (the model gives every other part no chance).
			foreach (JsonObject part in game.Server.Model["settings"]["wheel_parts"].AsArray())
				part["probability"] = (string)part["action_id"] == "sc1" ? 1 : 0;
		}
		// The spin that spends the last energy starts the tutorial; past the empty energy bar the hand is on the shop button.
		game.Tap(mini.spinButton);
		game.Tap(game.WaitFor<TutorialWindow>(c => c.tutorialWindow2).button);
		Assert.True(game.RunUntil(() => BcSteps(game).Length == 2));
		var blende = game.Window(c => c.blende).GetComponent<TutorialGui>();
		Assert.True(blende.handRightPoint.activeSelf);

		// In the closet the hand moves to the contest button; the tutorial contest heads the list and alone can be sent.
		game.Tap(mini.shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => BcSteps(game).Length == 3));
		Assert.True(blende.handRightPoint.activeSelf);
		game.Tap(closet.joinBcButton.GetComponentInChildren<PetButton>());
		var join = game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow);
		Assert.True(game.RunUntil(() => join.content.transform.childCount == 4));
		Assert.Null(game.Window(c => c.blende));
		var contests = Contests(join);
		Assert.Equal(new[] { "Party look", "Cutest pet", "Gala night", "Sporty pet" }, contests.Select(c => c.topic.text));
		Assert.Equal(new[] { false, true, true, true }, contests.Select(c => c.sendButton.isDisabled));
		Assert.True(join.quitButton.isDisabled);
		// A disabled entry does nothing (enabled, its unmet requirements would open a popup).
		game.Tap(contests[1].sendButton);
		game.Frames(3);
		Assert.Null(game.Window(c => c.modalPopup));
		game.Tap(contests[0].sendButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.joinBeautyContestWindow) == null, 30));
		game.Frames(3);
		Assert.Equal(Closet.ClosetType.ClosetBeforeBc, closet.currentState);
		Assert.Equal("party", closet.GetComponentInChildren<ChangeBcStage>().name.Replace("(Clone)", ""));
		Assert.True(closet.GetComponent<TutorialGui>().handTopRight.activeSelf);

		// Sent: the server gets the pet and its photo, and the tutorial window tells when the results come.
		game.Tap(closet.bigBottomRightButton);
		var tw = game.WaitFor<TutorialWindow>(c => c.tutorialWindow2);
		int waitSeconds;
		lock (game.Server.Sync) waitSeconds = (int)game.Server.Model["settings"]["global_settings"]["bc_time_between"];
		var sent = game.Calls("JoinTutorialContest").Single();
		Assert.Equal("cat", (string)sent[0]);
		Assert.NotEmpty(Convert.FromBase64String((string)sent[1]));
		Assert.False(game.Sent("JoinBeautyContest"));
		Assert.Equal(new[] { "Contest joined", "Results in " + Utilities.SecondsToCuteDate(waitSeconds), "OK" }, new[] { tw.title.text, tw.description.text, tw.button.text });
		lock (game.Server.Sync) Assert.Contains(game.Server.Current.InContest, x => x.pet == "cat" && x.contestId == 6);
		game.Tap(tw.button);
		game.WaitFor<JoinBeautyContestWindow>(c => c.joinBeautyContestWindow);
		Assert.True(game.RunUntil(() => BcSteps(game).Length == 5));
		Assert.Equal(new[] { "1 ShowEnergy", "2 ShowShop", "3 ShowBcButton", "4 ChooseContest", "5 ShowSendButton" }, BcSteps(game));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}

	[Fact]
	public void SendingTheLastFreePetReturnsToTheMiniGame()
	{
		using var game = new GameHost();
		lock (game.Server.Sync) {
			game.Server.NewPlayer["clothes"]["cat"]["head"] = 24;
			game.Server.NewPlayer["clothes"]["cat"]["legs"] = 62;
		}
		var mini = PlayPastTutorial(game, 24, 62);
		var (closet, join) = OpenContestList(game, mini);
		game.Tap(Contests(join)[0].sendButton);
		game.Frames(3);
		game.Tap(closet.bigBottomRightButton);
		game.Tap(game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup).claimButton);
		var popup = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Contains(popup.content.GetComponent<Chui.TextContent>().text, new[] { PeriodLeft(false) + 1, PeriodLeft(false) }.Select(t => "All pets busy for " + Utilities.hours(t)));
		game.Tap(popup.actionButton);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.Null(game.Window(c => c.closetWindow));
		Assert.Equal("cat", (string)game.Calls("JoinBeautyContest").Single()[1]);
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}
}
