using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The closet, the upgrade and item shops, item cards and pets.</summary>
public class ClosetTests
{
	/// <summary>A player past the first-play tutorial, owning the given items, reaches the mini-game.</summary>
	static MiniGameWindow PlayPastTutorial(GameHost game, params int[] items)
	{
		// The ??= assigns only where the entry for that id is null or missing, so any count the
		// data already has for the item is kept and each other listed item is given one card.
		return game.PlayPastTutorial(p => { foreach (var id in items) p["sharedItems"][id.ToString()] ??= 1; });
	}

	/// <summary>Sets a field (dotted path) of a new player's data on the server before login.</summary>
	static void Set(GameHost game, string path, object value)
	{
		lock (game.Server.Sync) {
			System.Text.Json.Nodes.JsonNode n = game.Server.NewPlayer;
			var keys = path.Split('.');
			// Every key but the last must already name an object: JsonNode's indexer gives null
			// for a missing key, and the next step then throws. For "upgrades.headLevel" the walk
			// stops on upgrades, and headLevel is then added or replaced there.
			foreach (var k in keys.Take(keys.Length - 1)) n = n[k];
			n[keys.Last()] = System.Text.Json.Nodes.JsonValue.Create(value);
		}
	}

	/// <summary>
	/// Passing true finds the ShopItemCloset on inactive children too; the array keeps
	/// ballon.items' order, so the tests take index 1 as the item after the worn one.
	/// </summary>
	static ShopItemCloset[] ShopItems(Closet closet) { return closet.shopBottom.GetComponent<ShopBottomCloset>().ballon.items.Select(i => i.GetComponentInChildren<ShopItemCloset>(true)).ToArray(); }

	/// <summary>A player past the tutorial with the head path at 1 and coins for one more item opens the shop.</summary>
	static Closet OpenShop(GameHost game, int coins, params int[] items)
	{
		// Head path at 1 with the cat wearing head 1 makes the Heads category open with item 0
		// worn and item 1 next for sale.
		Set(game, "upgrades.headLevel", 1);
		Set(game, "clothes.cat.head", 1);
		Set(game, "meters.softCurrency.value", coins);
		game.Tap(PlayPastTutorial(game, items).shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		// The helper returns only once GetPetsInBC has reached the server and its answer is stored
		// in the closet, so no test starts while the closet is still loading.
		Assert.True(game.RunUntil(() => game.Sent("GetPetsInBC") && closet.petsInBc != null));
		return closet;
	}

	[Fact]
	public void ClosetShopBuysTheNextItemOffersTheGiftShopAndSavesOnLeaving()
	{
		using var game = new GameHost();
		// 250 coins is enough for the 200-coin second head but leaves 50, too few for the 300-coin
		// third head.
		var closet = OpenShop(game, 250, 24, 60);
		var items = ShopItems(closet);
		Assert.Equal(Closet.ClosetCategories.Heads, closet.getCurrentCategory());
		Assert.Equal(new[] { ShopItemCloset.State.ActiveAndWearing, ShopItemCloset.State.CanBuy, ShopItemCloset.State.CantBuy, ShopItemCloset.State.CantBuy }, items.Select(i => i.currentState));
		Assert.Equal("200 [icon:coin]", items[1].priceText.text);
		// Tiles whose shareItemId is 0 are dropped, so the check is that the scroll lists exactly
		// the two owned shared items.
		Assert.Equal(new[] { 24, 60 }, closet.masterScroll.manager.managedItems.Select(d => ((ItemScrollData)d.currentData).shareItemId).Where(id => id > 0).OrderBy(id => id));

		game.Tap(items[1]);
		Assert.True(game.RunUntil(() => game.Sent("BuyItemUpgrade")));
		// The recorded arguments are the part, the level bought and its price, with the numbers
		// held as long, hence 2L and 200L.
		Assert.Equal(new List<object> { "head", 2L, 200L }, game.Calls("BuyItemUpgrade").Single());
		// The bought item adds a star, as the shop's header animates it.
		Assert.True(game.RunUntil(() => game.Server.Current.Coins == 50 && _.player.SoftCurrency == 50 && _.player.playerData.stars == 1));
		Assert.Equal(ShopItemCloset.State.ActiveAndWearing, items[1].currentState);
		Assert.Equal(ShopItemCloset.State.CanBuy, items[2].currentState);

		// 300 coins for the third with 50 left: the gift shop is offered.
		game.Tap(items[2]);
		// The modal's text is the localized "closet_not_enought_monies" string; its action button
		// leads to the gift shop, and no second BuyItemUpgrade is sent.
		var modal = game.WaitFor<Modal2Popup>(c => c.modal2Popup);
		Assert.Equal(_.lockit.Get("closet_not_enought_monies"), modal.content.GetComponent<Chui.TextContent>().text);
		game.Tap(modal.actionButton);
		game.WaitFor<GiftShop>(c => c.giftShop);
		Assert.Equal(1, game.Calls("BuyItemUpgrade").Count);

		game.Tap(closet.quitButton);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// Leaving the closet sends UpdateNewShareItems and one SaveClothes for the cat, after
		// which the server has the cat wearing head 2.
		Assert.True(game.Sent("UpdateNewShareItems"));
		Assert.Equal(2, (int)GameServer.Server.Num(game.Server.Current.Clothes("cat")["head"]));
		Assert.Equal("cat", (string)game.Calls("SaveClothes").Single()[0]);
		Assert.Null(game.Window(c => c.closetWindow));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void TheFourthBoughtItemOffersRatingWhichMarksTheGameRatedAndGivesTheClosetBack()
	{
		using var game = new GameHost();
		Set(game, "upgrades.bodyLevel", 2);
		// 5000 coins keeps the gift-shop offer out of the way, so the only popup that can appear
		// is the rating one.
		var closet = OpenShop(game, 5000);
		game.Tap(ShopItems(closet)[1]); // head 2 and body 2: the fourth
		var rate = game.WaitFor<RateUsPopup>(c => c.rateUsPopup);
		// While the rating popup is open the closet's gui is hidden; it is shown again once the
		// popup is gone.
		Assert.False(closet.gui.activeSelf);
		game.Tap(rate.rateButton);
		Assert.Equal(_.AppLink, Engine.LastOpenedURL);
		Assert.True(_.player.IsGameRated());
		Assert.Null(game.Window(c => c.rateUsPopup));
		Assert.True(closet.gui.activeSelf);
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void LotteryDrawBuysLevelFiveShowsTheWonItemAndReturnsToTheCategory()
	{
		using var game = new GameHost();
		// Legs at 4, worn, with 600 coins: the next legs purchase is level 5, sold through the
		// lottery for 500, which leaves 100.
		Set(game, "upgrades.legsLevel", 4);
		Set(game, "clothes.cat.legs", 4);
		Set(game, "meters.softCurrency.value", 600);
		game.Tap(PlayPastTutorial(game).shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => closet.petsInBc != null));
		var bottom = closet.shopBottom.GetComponent<ShopBottomCloset>();
		// The Shoes button of the chooser shows the legs path, which is the part the purchase then
		// sends.
		game.Tap(bottom.chooser.categoryButtons[(int)Closet.ClosetCategories.Shoes]);
		Assert.Equal("500 [icon:coin]", bottom.ballon.lotteryfakeButton.GetComponent<PetButton>().text);
		game.Tap(bottom.ballon.lotteryButton);
		var lottery = game.WaitFor<ShareItemLottery>(c => c.shareItemLottery);
		Assert.Equal(new List<object> { "legs", 5L, 500L }, game.Calls("BuyItemUpgrade").Single());
		Assert.Equal(100, game.Server.Current.Coins);
		game.Tap(lottery.openBallButton);
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		// The server lists exactly one new shared item after the draw; its icon name, looked up by
		// unique_id in the model's global_upgrades, must be the texture the reward row shows.
		string won = (string)game.Server.Current.Data["newSharedItems"].AsArray().Single();
		string icon = (string)game.Server.Model["content"]["global_upgrades"].AsArray().Single(x => x["unique_id"].ToString() == won)["iconname"];
		Assert.Equal(icon, reward.rewardRow.GetComponentInChildren<Chui.QuadContent>(true).material.mainTexture.name);
		game.Tap(reward.claimButton);
		var back = game.WaitFor<Closet>(c => c.closetWindow);
		// Claiming the reward brings the closet back on the category it was on before the draw.
		Assert.Equal(Closet.ClosetCategories.Shoes, back.getCurrentCategory());
		Assert.Null(game.Window(c => c.shareItemLottery));
		Assert.Empty(game.Exceptions);
	}

	static ItemScrollElement Tile(Closet closet, int itemId, string pet = "")
	{
		// Item tiles carry an empty pet name and pet tiles carry item id 0 with a pet name; Single
		// throws unless exactly one tile matches both.
		return closet.masterScroll.manager.managedItems.Select(d => d.content.GetComponent<ItemScrollElement>()).Single(e => e.data.shareItemId == itemId && e.data.petName == pet);
	}

	[Fact]
	public void ClosetTilesPutOnHeadIslandAndPetAndClearTheNewBadge()
	{
		using var game = new GameHost();
		// Item 24 is listed as new, so its tile starts with the badge; tapping the tile clears it,
		// and leaving sends an empty new-items list.
		Set(game, "newSharedItems", new[] { "24" });
		var closet = OpenShop(game, 500, 24, 60, 9, 25, 37, 61, 65, 73);
		var tile = Tile(closet, 24);
		Assert.True(tile.newBadge.activeSelf);
		game.Tap(tile);
		Assert.False(tile.newBadge.activeSelf);
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Island]);
		game.Tap(Tile(closet, 9));
		// Five clothes are more than the scroll shows: it opens at their end, four tiles wide.
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Clothes]);
		Assert.Equal(4, closet.masterScroll.manager.managedItems.Count);
		// The pets: the locked dog is shown dark, then the cat is chosen again.
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Pet]);
		// The "doge" entry is filtered out; iconActive is false for pets the player lacks, here
		// bunny and dog, and true for the owned cat.
		Assert.Equal(new[] { "bunny:False", "dog:False", "cat:True" }, closet.masterScroll.manager.managedItems.Select(d => (ItemScrollData)d.currentData).Where(d => d.petName != "doge").Select(d => d.petName + ":" + d.iconActive));
		// Tapping the locked dog still shows it as the pet, after which the cat is chosen again
		// before leaving.
		game.Tap(Tile(closet, 0, "dog"));
		Assert.True(game.RunUntil(() => _.petInstance != null && _.petInstance.GetComponent<PetInfo>().petName == "dog"));
		game.Tap(Tile(closet, 0, "cat"));
		game.Tap(closet.quitButton);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		var clothes = game.Server.Current.Clothes("cat");
		// The saved outfit has the head and island chosen in the closet, 24 and 9.
		Assert.Equal(new[] { 24, 9 }, new[] { "head", "island" }.Select(p => (int)GameServer.Server.Num(clothes[p])));
		Assert.Empty((List<object>)game.Calls("UpdateNewShareItems").Single()[0]);
		Assert.Empty(game.Exceptions);
	}

	/// <summary>The card of the selected tile, opened from the closet's card frame.</summary>
	static LevelUpWindow OpenCard(GameHost game, Closet closet, int itemId)
	{
		// The tile is selected first, because the card frame opens the card of the selected tile.
		game.Tap(Tile(closet, itemId));
		game.Tap(closet.cardFrame);
		return game.WaitFor<LevelUpWindow>(c => c.levelUpPopup);
	}

	[Fact]
	public void ItemCardLevelsUpWashesAndOffersTheGiftShop()
	{
		using var game = new GameHost();
		// Three cards of item 60 let it level up, while both items start unwashed so each card
		// offers a wash.
		Set(game, "sharedItems.60", 3);
		Set(game, "cleannessItemState.60", 0);
		Set(game, "cleannessItemState.24", 0);
		// 125 coins traces the test: level up at 100 leaves 25, washing item 24 at 10 leaves 15,
		// and washing item 60 at 20 is then unaffordable.
		var closet = OpenShop(game, 125, 24, 60);
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Heads]);
		var tile = Tile(closet, 60);
		Assert.True(tile.levelUp.activeSelf);
		Assert.False(Tile(closet, 24).levelUpText.gameObject.activeInHierarchy); // one card: no level up to show
		game.Tap(tile.levelUp);
		var card = game.WaitFor<LevelUpWindow>(c => c.levelUpPopup);
		Assert.Equal("[icon:coin] 100", card.levelUpButton.text);
		game.Tap(card.levelUpButton);
		// The button only reads the localized "done" text after the bar animation, so the wait
		// also proves the animation finished.
		Assert.True(game.RunUntil(() => card.levelUpButton.text == _.lockit.Get("done")), "the bar animation did not end");
		Assert.Equal(new List<object> { 60L }, game.Calls("LevelUpItem").Single());
		Assert.Equal(25, game.Server.Current.Coins);
		game.Tap(card.closeButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.levelUpPopup) == null));
		Assert.Equal(1, _.player.getLevelOfItem(60));

		card = OpenCard(game, closet, 24);
		// Item 24 has one card, so its card hides the level-up button.
		Assert.False(card.levelUpButton.gameObject.activeSelf);
		Assert.Equal("[icon:coin] 10", card.washUpButton.text);
		game.Tap(card.washUpButton);
		game.Tap(card.washUpButton); // a second tap before the reply sends nothing
		Assert.True(game.RunUntil(() => game.Window(c => c.levelUpPopup) == null));
		// Single also checks that the second tap sent no second WashUpItem.
		Assert.Equal(new List<object> { 24L }, game.Calls("WashUpItem").Single());
		Assert.False(_.player.canItemBeWashed(24));
		Assert.Equal(15, game.Server.Current.Coins);

		// Washing the hat at its new level costs 20: the gift shop is offered instead.
		card = OpenCard(game, closet, 60);
		Assert.Equal("[icon:coin] 20", card.washUpButton.text);
		game.Tap(card.washUpButton);
		game.Tap(game.WaitFor<Modal2Popup>(c => c.modal2Popup).actionButton);
		game.WaitFor<GiftShop>(c => c.giftShop);
		Assert.Single(game.Calls("WashUpItem"));
		Assert.Empty(game.Exceptions);
	}

	/// <summary>
	/// Reads the _Black value of the shown pet's first body material, which the tests expect at 1
	/// for a locked pet and 0 for an owned one.
	/// </summary>
	static float ShownPetBlack() { return _.petInstance.GetComponent<PetMaterialsContainer>().materials[0].bodyMat.GetFloat("_Black"); }

	[Fact]
	public void MyPetsListsOwnedAndLockedPetsTheLockedDarkBehindACurtain()
	{
		using var game = new GameHost();
		// The dog gets clothes with skin 2 and ownedPets becomes 1; with these the pets list
		// reports the dog as owned.
		Set(game, "clothes.dog", new Dictionary<string, int> { ["head"] = 0, ["body"] = 0, ["legs"] = 0, ["thingy"] = 0, ["island"] = 0, ["skin"] = 2 });
		Set(game, "ownedPets", 1);
		var mini = PlayPastTutorial(game, 2);
		// Opened this way the closet is in its ClosetMyPets state rather than the shop's.
		mini.GoToMyPets();
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.Equal(Closet.ClosetType.ClosetMyPets, closet.currentState);
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Pet]);
		Assert.Equal(new[] { "bunny:False", "dog:True", "cat:True" }, closet.masterScroll.manager.managedItems.Select(d => (ItemScrollData)d.currentData).Where(d => d.petName != "doge").Select(d => d.petName + ":" + d.iconActive));
		game.Tap(Tile(closet, 0, "bunny"));
		Assert.True(game.RunUntil(() => _.petInstance.GetComponent<PetInfo>().petName == "bunny"));
		// The locked bunny is drawn fully dark and the curtain is shown; choosing the owned dog
		// clears both.
		Assert.Equal(1f, ShownPetBlack());
		var curtain = UnityEngine.Object.FindObjectOfType<CurtainScirpt>();
		Assert.True(curtain != null && curtain.gameObject.activeInHierarchy);
		game.Tap(Tile(closet, 0, "dog"));
		Assert.True(game.RunUntil(() => _.petInstance.GetComponent<PetInfo>().petName == "dog"));
		Assert.Equal(0f, ShownPetBlack());
		Assert.False(curtain.gameObject.activeInHierarchy);
		Assert.Empty(game.Exceptions);
	}

	/// <summary>A player whose cat has every category full opens the shop.</summary>
	static Closet OpenMaxedShop(GameHost game)
	{
		// Every path at level 5 fills all categories, which is what lets the next pet, the dog, be
		// unlocked.
		foreach (var part in new[] { "head", "body", "legs", "thingy", "island" }) Set(game, "upgrades." + part + "Level", 5);
		game.Tap(PlayPastTutorial(game).shopButton);
		var closet = game.WaitFor<Closet>(c => c.closetWindow);
		Assert.True(game.RunUntil(() => closet.petsInBc != null));
		return closet;
	}

	[Fact]
	public void FullCategoriesUnlockTheNextPetFromTheChooser()
	{
		using var game = new GameHost();
		var closet = OpenMaxedShop(game);
		var bottom = closet.shopBottom.GetComponent<ShopBottomCloset>();
		Assert.True(bottom.ballon.upgradeButton.gameObject.activeSelf);
		game.Tap(bottom.chooser.categoryButtons[(int)Closet.ClosetCategories.Pet]);
		game.Tap(bottom.chooser.categoryButtons[(int)Closet.ClosetCategories.Pet]); // a second tap before the unlock unlocks nothing more
		Assert.True(game.RunUntil(() => game.Sent("UnlockPet")));
		// Single checks that the doubled tap produced one UnlockPet, for the dog.
		Assert.Equal(new List<object> { "dog" }, game.Calls("UnlockPet").Single());
		Assert.True(game.RunUntil(() => _.petInstance != null && _.petInstance.GetComponent<PetInfo>().petName == "dog" && _.player.Pet == "dog"));
		Assert.Equal("dog", game.Server.Current.Pet);
		Assert.NotNull(game.Server.Current.Clothes("dog"));
		// After the unlock the closet returns to the Heads category.
		Assert.Equal(Closet.ClosetCategories.Heads, closet.getCurrentCategory());
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void TheUnlockHandPointsAtTheBalloonsUpgradeButtonWhoseTapUnlocksThePet()
	{
		using var game = new GameHost();
		var ballon = OpenMaxedShop(game).shopBottom.GetComponent<ShopBottomCloset>().ballon;
		// The tutorial's hand target must be the very upgrade button object, so tapping what the
		// hand points at unlocks the pet.
		Assert.Same(ballon.upgradeButton.gameObject, ballon.GetComponents<UnlockPetTutorial>().Single().unlockButton);
		game.Tap(ballon.upgradeButton);
		Assert.True(game.RunUntil(() => game.Sent("UnlockPet") && _.player.Pet == "dog"));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void TheUnlockBalloonOverTheNextPetUnlocksIt()
	{
		using var game = new GameHost();
		var closet = OpenMaxedShop(game);
		game.Tap(closet.categoryHolder.categoryButtons[(int)Closet.ClosetCategories.Pet]);
		game.Tap(Tile(closet, 0, "bunny"));
		// The unlock balloon stays hidden over the bunny and appears over the dog, the next pet to
		// unlock.
		Assert.False(closet.ballonWithUnlock.gameObject.activeSelf);
		game.Tap(Tile(closet, 0, "dog"));
		Assert.True(closet.ballonWithUnlock.gameObject.activeSelf);
		var balloon = closet.ballonWithUnlock.Instance.GetComponent<SimpleBallon>();
		Assert.Equal(_.lockit.Get("unlock_me_bubble"), balloon.textWhenButton.text);
		game.Tap(balloon.button);
		// The wait ends only once the client's own data holds clothes for the dog.
		Assert.True(game.RunUntil(() => game.Sent("UnlockPet") && _.player.playerData.clothes.ContainsKey("dog")));
		Assert.Equal(new List<object> { "dog" }, game.Calls("UnlockPet").Single());
		Assert.Equal("dog", game.Server.Current.Pet);
		Assert.False(closet.ballonWithUnlock.gameObject.activeSelf);
		Assert.Equal(Closet.ClosetCategories.Heads, closet.getCurrentCategory());
		Assert.Empty(game.Exceptions);
	}


	[Fact]
	public void ChoosingTheFirstPetAndItsNameSendsBothAndOpensTheMiniGame()
	{
		using var game = new GameHost();
		PlayPastTutorial(game);
		// No screen of the game opens the pet chooser: it is opened as the window manager opens any window.
		_.windowManager.OpenWindow(_.WindowsCatalogue.choosePetWindow);
		var choose = game.WaitFor<ChoosePetWindow>(c => c.choosePetWindow);
		var popup = game.WaitFor<ChooseNamePopup>(c => c.chooseNamePopup);
		// The name popup starts with "Player", which the test replaces by typing into the label.
		Assert.Equal("Player", popup.label.text);
		popup.label.text = "Mia";
		game.Tap(popup.acceptButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.chooseNamePopup) == null));
		// Right, right, left nets one step right, which lands on the dog that ChoosePet then
		// sends.
		game.Tap(choose.rightArrow);
		game.Tap(choose.rightArrow);
		game.Tap(choose.leftArrow);
		game.Tap(choose.chooseButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.choosePetWindow) == null));
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		// No separate ChooseName is sent: the name travels with ChoosePet.
		Assert.False(game.Sent("ChooseName"));
		Assert.Equal(new List<object> { "Mia", "dog" }, game.Calls("ChoosePet").Single());
		Assert.Equal(("dog", "Mia"), (game.Server.Current.Pet, game.Server.Current.Name));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void OutfitPreviewCyclesEachPartAndCancelReturnsToTheMiniGame()
	{
		using var game = new GameHost();
		var mini = PlayPastTutorial(game);
		game.Tap(mini.customize);
		var preview = game.WaitFor<ChooseClothesWindow>(c => c.chooseClothesWindow);
		// The outfit preview replaces the mini-game window instead of opening over it.
		Assert.Null(game.Window(c => c.miniGameWindow));
		Assert.Equal("cat", preview.pet.GetComponentInChildren<PetInfo>().petName);
		foreach (var arrow in new[] { preview.headLeft, preview.headRight, preview.headRight, preview.bodyLeft, preview.legsRight, preview.thingyLeft, preview.islandRight, preview.islandLeft })
			game.Tap(arrow);
		// Cancel drops every change the arrows made, so no SaveClothes is sent.
		game.Tap(preview.cancel);
		game.WaitFor<MiniGameWindow>(c => c.miniGameWindow);
		Assert.Null(game.Window(c => c.chooseClothesWindow));
		Assert.False(game.Sent("SaveClothes"));
		Assert.Empty(game.Exceptions);
	}
	/// <summary>The pet chooser (no screen of the game opens it: it is opened as the window manager opens any window), once it shows its first pet.</summary>
	static PetChooserWindow OpenPetChooser(GameHost game)
	{
		_.windowManager.OpenWindow(_.WindowsCatalogue.petChooserWindow);
		var chooser = game.WaitFor<PetChooserWindow>(c => c.petChooserWindow);
		// The chooser counts as ready once the shown pet is parented under its pet holder; 300 is
		// RunUntil's second argument.
		Assert.True(game.RunUntil(() => _.petInstance != null && _.petInstance.transform.parent == chooser.pet.transform, 300));
		return chooser;
	}

	/// <summary>The pet chooser's shop button opens the upgrade shop for the pet shown; its rows are drawn again once the player's data arrives.</summary>
	static UpgradeShop OpenUpgradeShop(GameHost game, PetChooserWindow chooser)
	{
		// The current player data object is kept so the wait below can tell, by reference, when a
		// new one replaces it.
		var data = _.player.playerData;
		game.Tap(chooser.shopButton);
		var shop = game.WaitFor<UpgradeShop>(c => c.upgradeShopWindow);
		Assert.True(game.RunUntil(() => _.player.playerData != data, 300));
		return shop;
	}

	static UpgradeItem Upgrade(UpgradeShop shop, UpgradeShop.PetUpgrades part, int level)
	{
		var row = shop.upgradeRows[(int)part];
		// Levels 1 to 4 sit under upgradesParents at level - 1, so level 3 uses index 2; level 5
		// is the share-item slot.
		return (level == 5 ? row.shareItemParent : row.upgradesParents[level - 1]).GetComponentInChildren<UpgradeItem>();
	}

	static UpgradeItem.UpgradeState[] RowStates(UpgradeShop shop, UpgradeShop.PetUpgrades part)
	{
		// States for levels 1 to 5, in that order.
		return Enumerable.Range(1, 5).Select(level => Upgrade(shop, part, level).currentState).ToArray();
	}

	[Fact]
	public void UpgradeShopBuysRecoversAndEquipsAndSavesAnotherPetsOutfit()
	{
		using var game = new GameHost();
		game.PlayPastTutorial(p => {
			p["upgrades"]["headLevel"] = 2;
			p["upgrades"]["bodyLevel"] = 1;
			p["clothes"]["cat"]["head"] = 1;
			// The cat's first shirt was destroyed; it can be recovered for 50 coins.
			p["destroyedItems"] = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonObject { ["i"] = "body", ["l"] = 1, ["p"] = 50 });
			// DeepClone is needed because a JsonNode can have only one parent; the dog then
			// differs from the cat by wearing head 2.
			p["clothes"]["dog"] = p["clothes"]["cat"].DeepClone();
			p["clothes"]["dog"]["head"] = 2;
			p["ownedPets"] = 1;
			p["meters"]["softCurrency"]["value"] = 1000;
		});
		var chooser = OpenPetChooser(game);
		var shop = OpenUpgradeShop(game, chooser);
		const UpgradeShop.PetUpgrades head = UpgradeShop.PetUpgrades.Head, body = UpgradeShop.PetUpgrades.Body;
		// Head row: 1 worn, 2 owned, 3 for sale, 4 not yet for sale, 5 the share item not
		// available.
		Assert.Equal(new[] { UpgradeItem.UpgradeState.BoughtAndEquipped, UpgradeItem.UpgradeState.Bought, UpgradeItem.UpgradeState.AvailableToPurchase, UpgradeItem.UpgradeState.Inacitve, UpgradeItem.UpgradeState.ShareItemUnavailble }, RowStates(shop, head));
		Assert.Equal(UpgradeItem.UpgradeState.AvailableToPurchase, RowStates(shop, body)[0]);
		// Levels 3 and 4 cost 600 and 800; the row's buy button shows 600, the price of the next
		// level.
		Assert.Equal(new[] { "600", "800" }, new[] { 3, 4 }.Select(l => Upgrade(shop, head, l).label.GetComponent<PetTextContent>().text));
		Assert.Equal("600", shop.upgradeRows[0].buyButton.GetComponentInChildren<PetTextContent>().text);

		// The fourth hat is not for sale yet: the tap is refused.
		game.Tap(Upgrade(shop, head, 4).transform.parent);
		// Rows are tapped through the UpgradeItem's parent; buying level 3 takes 1000 down to 400.
		game.Tap(Upgrade(shop, head, 3).transform.parent);
		Assert.True(game.RunUntil(() => game.Sent("BuyItemUpgrade") && game.Server.Current.Coins == 400));
		// Single also proves the refused level-4 tap sent nothing.
		Assert.Equal(new List<object> { "head", 3L, 600L }, game.Calls("BuyItemUpgrade").Single());
		Assert.Equal(UpgradeItem.UpgradeState.BoughtAndEquipped, RowStates(shop, head)[2]);

		// The first hat, owned, is put on again; the destroyed shirt is recovered.
		game.Tap(Upgrade(shop, head, 1).transform.parent);
		// An owned hat is put on through SaveClothes, with no purchase.
		Assert.True(game.RunUntil(() => game.Sent("SaveClothes")));
		Assert.Equal(1, (int)GameServer.Server.Num(game.Server.Current.Clothes("cat")["head"]));
		game.Tap(Upgrade(shop, body, 1).transform.parent);
		Assert.True(game.RunUntil(() => game.Sent("RecoverDestroyedItems") && game.Server.Current.Data["destroyedItems"].AsArray().Count == 0));
		// The recorded arguments are the destroyed item's level and then its part, and 400 - 50
		// leaves 350.
		Assert.Equal(new List<object> { 1L, "body" }, game.Calls("RecoverDestroyedItems").Single());
		Assert.Equal(350, game.Server.Current.Coins);
		Assert.True(game.RunUntil(() => RowStates(shop, body)[0] == UpgradeItem.UpgradeState.BoughtAndEquipped));

		// The dog's shop shows its outfit; a hat put on is saved as the dog's.
		game.Tap(chooser.rightArrow);
		// The right arrow switches the shown pet to the dog before its shop is opened.
		Assert.Equal("dog", _.petInstance.GetComponent<PetInfo>().petName);
		shop = OpenUpgradeShop(game, chooser);
		Assert.Equal(UpgradeItem.UpgradeState.BoughtAndEquipped, RowStates(shop, head)[1]);
		Assert.Equal(UpgradeItem.UpgradeState.Inacitve, RowStates(shop, head)[2]); // a hat the dog never had
		game.Tap(Upgrade(shop, head, 1).transform.parent);
		Assert.True(game.RunUntil(() => game.Sent("SaveHistoricClothes")));
		// For a pet other than the current one, SaveHistoricClothes is sent instead of
		// SaveClothes: the pet's name, then five numbers starting with the head 1 just put on.
		Assert.Equal(new List<object> { "dog", 1L, 0L, 0L, 0L, 0L }, game.Calls("SaveHistoricClothes").Single());
		Assert.Equal(1, (int)GameServer.Server.Num(game.Server.Current.Clothes("dog")["head"]));
		// Every SaveClothes in this test was for the cat, none for the dog.
		Assert.All(game.Calls("SaveClothes"), c => Assert.Equal("cat", (string)c[0]));
		Assert.Empty(game.Exceptions);
	}
	[Fact]
	public void ShareItemChooserMarksTheWornItemAndPutsOnAnOwnedOne()
	{
		using var game = new GameHost();
		// The cat wears legs 38 and owns 26 and 38, so the worn mark belongs on the second cell.
		Set(game, "clothes.cat.legs", 38);
		var mini = PlayPastTutorial(game, 26, 38);
		// The chooser stands over the mini-game: its tap dresses the pet shown there and gives the mini-game its shop
		// button back. The game opens it only from the lottery's CloseMe (an animation event), after the lottery has
		// closed every other window; here it is opened over the mini-game with the call CloseMe makes.
		_.windowManager.OpenWindow(_.WindowsCatalogue.shareItemChooser).GetComponent<ShareItemChooser>().InitWithCategory(_.player.playerData.pet, UpgradeShop.PetUpgrades.Legs);
		var chooser = game.WaitFor<ShareItemChooser>(c => c.shareItemChooser);
		var cells = chooser.itemsGrid.GetComponentsInChildren<ShareItemRep>();
		Assert.Equal(new[] { "0_26", "0_38", "0_62", "0_66", "0_74", "0_86", "0_102" }, cells.Select(c => c.notificationNumber.text));
		// The frames let the worn label settle before its x is compared with the second cell's.
		game.Frames(20);
		Assert.True(chooser.equippedLabel.activeSelf);
		Assert.Equal(cells[1].transform.localPosition.x, chooser.equippedLabel.transform.localPosition.x);

		// A shoe the player does not own does nothing; an owned one is put on and saved.
		game.Tap(cells[2]);
		// The unowned shoe leaves the chooser open and sends nothing.
		Assert.NotNull(game.Window(c => c.shareItemChooser));
		game.Tap(cells[0]);
		Assert.True(game.RunUntil(() => game.Sent("SaveClothes") && game.Window(c => c.shareItemChooser) == null));
		Assert.Equal("cat", (string)game.Calls("SaveClothes").Single()[0]);
		Assert.Equal(26, (int)GameServer.Server.Num(game.Server.Current.Clothes("cat")["legs"]));
		// The client's current outfit follows the server's, and the mini-game's shop button is
		// shown again.
		Assert.Equal(26, _.player.CurrentClothes.legs);
		Assert.True(mini.shopButton.gameObject.activeSelf);
		Assert.Empty(game.Exceptions);
	}
}
