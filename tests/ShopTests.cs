using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Chui;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The gift shop, the gifts, the card shop, real-money packs and rewarded ads, played by a player past the first-play tutorial.</summary>
public class ShopTests
{
	/// <summary>A player past the first-play tutorial (with the server's new-player data changed first) on the mini-game window.</summary>
	static MiniGameWindow Start(GameHost game, Action<JsonObject> player = null)
	{
		return game.PlayPastTutorial(player);
	}

	/// <summary>
	/// Sets the stored coin meter; 100 and 50 are used below to fall short of the 500-coin gift and
	/// the 100-coin daily card.
	/// </summary>
	static void Coins(JsonObject player, int coins) { player["meters"]["softCurrency"]["value"] = coins; }

	/// <summary>The player taps the gifts button on the main screen; the shop is up once its clothing cards are.</summary>
	static GiftShop OpenGiftShop(GameHost game, MiniGameWindow mini)
	{
		game.Tap(mini.gifts);
		var shop = game.WaitFor<GiftShop>(c => c.giftShop);
		// RunUntil returns false when the wait runs out, so Assert.True turns a shop that never
		// fills into a test failure; three is the count of daily clothing cards.
		Assert.True(game.RunUntil(() => ClothesCards(shop).Length == 3));
		game.Frames(1);
		return shop;
	}

	static ClothesCard[] ClothesCards(GiftShop shop) { return shop.cardsContainer.GetComponentsInChildren<ClothesCard>(); }
	/// <summary>
	/// Single throws unless the gifts container holds exactly one component of type T, so each gift
	/// card type must appear once.
	/// </summary>
	static T Card<T>(GiftShop shop) where T : Component { return shop.giftsContainer.GetComponentsInChildren<T>().Single(); }
	static string Text(GameObject label) { return label.GetComponents<TextContent>().Single().text; }

	[Fact]
	public void GiftShopShowsGiftsPacksDailyCardsAndTheAdButton()
	{
		using var game = new GameHost();
		game.Server.CardsSeconds = 90 * 60 + 30;
		var shop = OpenGiftShop(game, Start(game));

		Assert.Single(game.Calls("GetShopCards"));
		Assert.Equal(new[] { "PRETTY", "BEAUTIFUL", "GORGEOUS" }, ClothesCards(shop).Select(c => c.title.text));
		Assert.Equal(new[] { "100 [icon:coin]", "250 [icon:coin]", "600 [icon:coin]" }, ClothesCards(shop).Select(c => c.price.text));
		Assert.Equal(new[] { "Bag of coins", "Chest of coins" }, shop.coinsContainer.GetComponentsInChildren<ShopCard>().Select(c => c.header.text));
		var energy = shop.energyContainer.GetComponentsInChildren<ShopCard>();
		Assert.Equal(new[] { "Some energy 5 0 USD", "Lots of energy 13 0 USD" }, energy.Select(c => c.header.text + " " + c.amount.text + " " + c.price.text));
		Assert.Equal("500 [icon:coin]", Card<ScCard>(shop).price.text);
		Assert.Equal("0 USD", Card<HcCard>(shop).label.text);
		Assert.Equal("Watch a video for 5 energy", shop.commercialMidText.text);
		Assert.Equal("Up to 5 videos a day", shop.commercialBottomText.text);
		Assert.Equal("New cards in 1h 30m", shop.newCardsTime.text);

		// Closed and opened again before the cards' timer runs out: the same cards, not asked again.
		game.Tap(shop.back);
		// The old shop must be gone before reopening; the mini-game window is looked up again
		// because Start's result was not kept.
		Assert.True(game.RunUntil(() => game.Window(c => c.giftShop) == null));
		shop = OpenGiftShop(game, game.Window(c => c.miniGameWindow).GetComponent<MiniGameWindow>());
		Assert.Single(game.Calls("GetShopCards"));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void ReadyTimedGiftOpensIsGrantedAndTheCardThenCountsDown()
	{
		using var game = new GameHost();
		game.Server.TimedGiftSeconds = 2 * 3600 + 30;
		var shop = OpenGiftShop(game, Start(game));
		game.Tap(Card<TimedCard>(shop));

		// TapThroughGift taps through the gift window and returns one text per item brought out.
		var shown = game.TapThroughGift(game.WaitFor<GiftWindow>(c => c.giftWindow));
		Assert.Equal(new[] { "COINS x350", "PRETTY x1 Cute", "GORGEOUS x1 Elegant Cute" }, shown);
		Assert.Single(game.Calls("GrantTimedGift"));
		// The player starts with 500 coins and the gift's 350 are added: 500 + 350 = 850.
		Assert.Equal(850, game.Server.Current.Coins);
		// The shop becomes active again after the gift, and its coin bar shows the new total once
		// the client has caught up.
		Assert.True(game.RunUntil(() => shop.gameObject.activeSelf && Text(shop.scBarInjector.Instance.GetComponent<SCBarContainer>().softCurrencyLabel.gameObject) == "850"));
		Assert.Equal("2h 00m", Card<TimedCard>(shop).timeLabel.text);

		// Not ready: a tap opens nothing.
		game.Tap(Card<TimedCard>(shop));
		// Five frames give a window time to appear before asserting that none did.
		game.Frames(5);
		Assert.Null(game.Window(c => c.giftWindow));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void CoinGiftPreviewShowsContentsAndPriceAndBuyingOpensIt()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game));
		game.Tap(Card<ScCard>(shop));
		var gift = game.WaitFor<GiftWindow>(c => c.giftWindow);

		Assert.Equal("Coin gift x3 1 - 3 100 - 300 x2 x1", string.Join(" ", new[] { gift.header, gift.cardCount, gift.energyReward, gift.scReward, gift.prettyCardsCount, gift.beautifulCardsCount }.Select(l => l.text)));
		Assert.False(gift.gorgeousCardsCount.gameObject.activeInHierarchy);
		Assert.Equal("[icon:coin] 500", gift.buyButton.label.text);
		game.Tap(gift.buyButton);
		Assert.True(game.RunUntil(() => game.Sent("BuyScGift")));
		// Opening the gift hides the preview with its texts and buttons.
		Assert.True(game.RunUntil(() => !gift.header.gameObject.activeInHierarchy && !gift.scReward.gameObject.activeInHierarchy && !gift.buyButton.gameObject.activeInHierarchy));

		var shown = game.TapThroughGift(gift);
		Assert.Single(game.Calls("GrantScGift"));
		// Takes the coin line, for example "COINS x350": splitting on spaces gives "x350", and
		// Substring(1) drops the 'x' to leave 350.
		int coins = shown.Where(x => x.StartsWith("COINS")).Select(x => int.Parse(x.Split(' ')[1].Substring(1))).Single();
		Assert.Equal(coins, game.Server.Current.Coins); // 500 paid, the gift's coins granted
		Assert.True(Card<ScCard>(shop).label.gameObject.activeSelf);
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void CoinGiftCannotBeBoughtWithTooFewCoins()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game, p => Coins(p, 100)));
		game.Tap(Card<ScCard>(shop));
		var gift = game.WaitFor<GiftWindow>(c => c.giftWindow);
		// 100 coins is below the 500 price, so the button is disabled.
		Assert.True(gift.buyButton.isDisabled);
		game.Tap(gift.buyButton);
		// Ten frames let any request go out before asserting that none was sent.
		game.Frames(10);
		Assert.False(game.Sent("BuyScGift"));
	}

	[Fact]
	public void PremiumGiftPreviewPricesTheGoldGiftAndAPaidPurchaseOpensIt()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game));
		game.Tap(Card<HcCard>(shop));
		var gift = game.WaitFor<GiftWindow>(c => c.giftWindow);
		Assert.Equal("Golden gift", gift.header.text);
		Assert.Equal("0 USD", gift.buyButton.label.text);

		StandInStore.SetNextPurchasePaid(true);
		game.Tap(gift.buyButton);
		Assert.True(game.RunUntil(() => game.Sent("ClaimGoogleReceipt")));
		// The arguments are store, product id, price and currency, matching the "0 USD" on the
		// button.
		Assert.Equal(new object[] { "google", "gold_gift", "0", "USD" }, game.Calls("RegisterPayment").Single());
		var shown = game.TapThroughGift(gift);
		// Only the first two items are checked: energy comes out before coins.
		Assert.Equal(new[] { "ENERGY", "COINS" }, shown.Take(2).Select(x => x.Split(' ')[0]));
		Assert.Single(game.Calls("GrantHcGift"));
		Assert.True(game.RunUntil(() => Card<HcCard>(shop).label.gameObject.activeSelf));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void GiftWindowBringsOutEachCardInTheModelsOrderThenGrantsTheGift()
	{
		using var game = new GameHost();
		// Cards only: the first card out is an item card, whose level bar fills too.
		var owned = new JsonObject { ["modelId"] = "sc_gift", ["sc"] = 0, ["energy"] = 0, ["sharedItems"] = new JsonObject { ["100"] = 1, ["72"] = 1, ["24"] = 2 } };
		var shop = OpenGiftShop(game, Start(game, p => p["scGift"] = owned));
		// The open label shows on the card while an owned gift waits to be opened.
		Assert.True(Card<ScCard>(shop).openLabel.gameObject.activeSelf);
		game.Tap(Card<ScCard>(shop));
		var gift = game.WaitFor<GiftWindow>(c => c.giftWindow);
		var bar = gift.levelUpBarInjector.GetComponentsInChildren<LevelUpBar>(true).Single();

		// The second argument adds the level bar's counter text to each item shown.
		var shown = game.TapThroughGift(gift, () => bar.cardsCounter.text);
		Assert.Equal(new[] { "PRETTY x2 Cute 2/2", "BEAUTIFUL x1 Elegant 1/4", "GORGEOUS x1 Cool 1/8" }, shown);
		// The grant of an already owned gift is sent with no arguments.
		Assert.Equal(new object[0], game.Calls("GrantScGift").Single());
		// Coins stay at the starting 500 because this gift holds none and nothing was paid.
		Assert.Equal(500, game.Server.Current.Coins);
		Assert.Equal(2, game.Server.Current.Cards(24));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void DailyCardBoughtWithCoinsRefreshesTheCard()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game));
		var pretty = ClothesCards(shop)[0];
		int item = _.player.playerData.cards["pretty"].card;
		game.Tap(pretty);
		var window = game.WaitFor<CardShopWindow>(c => c.cardShopWindow);
		Assert.Equal("PRETTY 5 left 100 [icon:coin]", string.Join(" ", window.rarity.text, window.cardsLeft.text, window.buyButton.label.text));
		// Expected badge texts are looked up by "badge_" plus each badge name, so the active
		// badges must match the item's badges in order.
		var badges = _.gameModel.content.GetSharedItem(item).badges.Select(b => _.lockit.Get("badge_" + b.name, _.language));
		Assert.Equal(badges, window.badges.Where(b => b.activeSelf).Select(b => Text(b.GetComponent<BadgeItem>().badgeName)));

		game.Tap(window.buyButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.cardShopWindow) == null));
		// The cast makes the expected element a long, the type of the recorded argument; boxed int
		// and long are not equal.
		Assert.Equal(new object[] { (long)item }, game.Calls("BuyShopCard").Single());
		// 500 starting coins minus the 100-coin price gives 400.
		Assert.Equal(400, game.Server.Current.Coins);
		Assert.Equal(1, game.Server.Current.Cards(item));
		// After a buy, the card's price goes up from 100 to 120.
		Assert.Equal("120 [icon:coin]", pretty.price.text);
		Assert.True(game.RunUntil(() => pretty.levelUpBar.cardsCounter.text == "1/2"));
		game.Tap(pretty);
		// Reopening the card shows one fewer left than the 5 shown before the buy.
		Assert.Equal("4 left", game.WaitFor<CardShopWindow>(c => c.cardShopWindow).cardsLeft.text);
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void DailyCardCannotBeBoughtWithTooFewCoins()
	{
		using var game = new GameHost();
		// 50 coins is below the 100-coin card price.
		var shop = OpenGiftShop(game, Start(game, p => Coins(p, 50)));
		game.Tap(ClothesCards(shop)[0]);
		var window = game.WaitFor<CardShopWindow>(c => c.cardShopWindow);
		Assert.True(window.buyButton.isDisabled);
		game.Tap(window.buyButton);
		game.Frames(10);
		Assert.False(game.Sent("BuyShopCard"));
	}

	[Fact]
	public void CoinPackPurchaseFailsUnpaidAndIsClaimedWhenPaid()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game));
		var pack = shop.coinsContainer.GetComponentsInChildren<ShopCard>()[0];
		game.Tap(pack);
		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		// No paid flag was set, so the store reports a failed purchase.
		Assert.Equal("The purchase failed.", modal.content.GetComponent<TextContent>().text);
		Assert.Equal(new object[] { "google", "sc_pack_1", "0", "USD" }, game.Calls("RegisterPayment").Single());
		Assert.True(game.RunUntil(() => game.Sent("SentPaymentsError")));
		Assert.Equal(new object[] { "PaymentDeclined", "5", "none" }, game.Calls("SentPaymentsError").Single());
		game.Tap(modal.actionButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.modalPopup) == null));

		StandInStore.SetNextPurchasePaid(true);
		game.Tap(pack);
		// 500 starting coins plus the pack's 1000 reach 1500 on the server.
		Assert.True(game.RunUntil(() => game.Server.Current.Coins == 1500));
		// The claimed receipt is a string that contains the product id.
		Assert.Contains("sc_pack_1", (string)game.Calls("ClaimGoogleReceipt").Single()[0]);
		// The client's own total must catch up too, not just the server's.
		Assert.True(game.RunUntil(() => _.player.SoftCurrency == 1500));
		Assert.Null(game.Window(c => c.modalPopup));
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void RewardedAdIsShownCountedAndRewardedOnceWatched()
	{
		using var game = new GameHost();
		var shop = OpenGiftShop(game, Start(game));
		game.Tap(shop.rewardedAds);
		// Watched: the ad network reports it for the player named in the ad's info, and the game's poll brings the reward.
		var reward = game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		// The ad report names the player by their id as a string.
		Assert.Equal(new List<object> { game.Server.Current.Id.ToString() }, game.Calls("AdWatched").Single());
		Assert.Equal("5", reward.rewardRow.GetComponentsInChildren<PetTextContent>(true).First().text);
		Assert.Equal(25, game.Server.Current.Energy);
		Assert.Equal(25, _.player.Energy);
		game.Tap(reward.claimButton);
		Assert.True(game.RunUntil(() => game.Window(c => c.RewardModalPopup) == null));
		// The poll count is taken after the reward is claimed, to see whether polling goes on.
		int polls = game.Calls("PaymentPoke").Count;
		game.Frames(300);
		Assert.Equal(polls, game.Calls("PaymentPoke").Count); // nothing left to wait for
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void RewardedAdAtTheDailyLimitShowsTheLimitInstead()
	{
		using var game = new GameHost();
		// Integer division truncates to the start of the UTC day: for now = 1000000, 1000000 /
		// 86400 = 11, so today = 950400. Five watches today reach the daily limit of 5.
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), today = now / 86400 * 86400;
		var shop = OpenGiftShop(game, Start(game, p => p["watchedCommercials"] = new JsonArray(today, today, today, today, now)));
		game.Tap(shop.rewardedAds);
		var modal = game.WaitFor<ModalPopup>(c => c.modalPopup);
		Assert.Equal("No more videos today", modal.content.GetComponent<TextContent>().text);
		Assert.Equal(0, _.purchaseManager.watchedCommercials);
	}

	[Fact]
	public void RewardedAdsOfEarlierDaysLeaveTodaysLimitOpen()
	{
		using var game = new GameHost();
		// One second before today's UTC midnight, so all five watches fall on the previous day.
		long yesterday = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 * 86400 - 1;
		var shop = OpenGiftShop(game, Start(game, p => p["watchedCommercials"] = new JsonArray(yesterday, yesterday, yesterday, yesterday, yesterday)));
		// Watches from earlier days are dropped when the player data loads.
		Assert.Empty(_.player.playerData.watchedCommercials);
		game.Tap(shop.rewardedAds);
		game.WaitFor<RewardModalPopup>(c => c.RewardModalPopup);
		Assert.Null(game.Window(c => c.modalPopup));
		// The server's data is read under its lock; a single entry means the old watches were
		// dropped and only today's was kept.
		lock (game.Server.Sync) Assert.Single(game.Server.FindPlayer(_.player.playerData.id).Data["watchedCommercials"].AsArray());
	}

	[Fact]
	public void SoftCurrencyShopShowsTwoTabsOfPacksAndBuysOne()
	{
		using var game = new GameHost();
		Start(game);
		_.windowManager.OpenWindow(_.WindowsCatalogue.softCurrencyShopWindow);
		var shop = game.WaitFor<SoftCurrencyShop>(c => c.softCurrencyShopWindow);
		Assert.True(shop.softCurrencyContent.activeSelf);
		Assert.False(shop.energyContent.activeSelf);
		// The coin tab holds two packs, matching the two coin cards in the gift shop.
		Assert.Equal(2, shop.softCurrencyContent.GetComponentsInChildren<ShopPackItem>().Length);

		game.Tap(shop.energyTabButton);
		Assert.False(shop.softCurrencyContent.activeSelf);
		var packs = shop.energyContent.GetComponentsInChildren<ShopPackItem>();
		Assert.Equal(new[] { "5 0 USD", "13 0 USD" }, packs.Select(p => p.value.text + " " + p.button.text));

		game.Tap(packs[1].button);
		// With no paid flag set, the window closes and a payment error is reported.
		Assert.True(game.RunUntil(() => game.Window(c => c.softCurrencyShopWindow) == null && game.Sent("SentPaymentsError")));
		// The second argument of the payment registration is the product id.
		Assert.Equal("energy_pack_2", (string)game.Calls("RegisterPayment").Single()[1]);
		Assert.Empty(game.Exceptions);
	}

	[Fact]
	public void AddButtonOpensTheGiftShopOrBringsItForward()
	{
		using var game = new GameHost();
		var mini = Start(game);
		game.Tap(mini.scBarInjector.Instance.GetComponent<SCBarContainer>().addButton);
		var shop = game.WaitFor<GiftShop>(c => c.giftShop);
		// The add button opens the gift shop already scrolled to this position.
		Assert.Equal(3345, shop.scroll.content.GetLocalPosition().y);

		shop.scroll.SetLocalScrollPosition(Vector3.zero, true); // the player scrolls up
		game.Tap(shop.scBarInjector.Instance.GetComponent<SCBarContainer>().addButton);
		// A tolerance of 1 is used rather than an exact match.
		Assert.True(game.RunUntil(() => Math.Abs(shop.scroll.content.GetLocalPosition().y - 3345) <= 1));
		// Exactly one gift shop object exists, so the second tap brought the shop back rather than
		// opening another.
		Assert.Single(Engine.AllObjects.Where(g => g.GetComponents<GiftShop>().Length > 0));
		Assert.Empty(game.Exceptions);
	}
}
