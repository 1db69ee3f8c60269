// The start: does Unity's part for the game. Builds the root objects that the Game scene holds,
// names each window's script for its catalogue path (as the scene's prefabs would), and hands the
// rest to the game's own `_.Awake`.
using System;
using System.Linq;
using System.Reflection;
using Chui;
using UnityEngine;

public static class GameScene
{
	/// <summary>The script each catalogue slot's prefab carries. Slots no code reads stay blank.</summary>
	static readonly (string slot, Type[] scripts)[] windows = {
		("loginWindow", new[] { typeof(WindowLogin) }),
		("modalPopup", new[] { typeof(ModalPopup) }),
		("miniGameWindow", new[] { typeof(MiniGameWindow), typeof(MiniGameTutorial), typeof(TutorialGui), typeof(Animator), typeof(SendPetTutorial) }),
		("choosePetWindow", new[] { typeof(ChoosePetWindow) }),
		("softCurrencyShopWindow", new[] { typeof(SoftCurrencyShop) }),
		("chooseClothesWindow", new[] { typeof(ChooseClothesWindow) }),
		("fbConnectPopup", new[] { typeof(FbConnectPopup) }),
		("welcomeWindow", new[] { typeof(WelcomeWindow), typeof(Animator) }),
		("fbModalPopup", new[] { typeof(FBModalPopup) }),
		("settingsPopup", new[] { typeof(SettingsWindow) }),
		("modal2Popup", new[] { typeof(Modal2Popup) }),
		("notificationsWindow", new[] { typeof(NotificationsWindow) }),
		("upgradeShopWindow", new[] { typeof(UpgradeShop), typeof(TutorialGui), typeof(Animator) }),
		("shareItemLottery", new[] { typeof(ShareItemLottery) }),
		("shareItemChooser", new[] { typeof(ShareItemChooser), typeof(Animator) }),
		("infoPopup", new[] { typeof(InfoPopup) }),
		("tryAgainPopup", new[] { typeof(TryAgainPopup) }),
		("chooseNamePopup", new[] { typeof(ChooseNamePopup) }),
		("invitePopup", new[] { typeof(InvitePopup) }),
		("visitFriendWindow", new[] { typeof(VisitFriendWindow) }),
		("fbConnectSuccess", new[] { typeof(FbConnectSuccess) }),
		("petChooserWindow", new[] { typeof(PetChooserWindow) }),
		("beautyContestWindow", new[] { typeof(BeautyContestWindow), typeof(Animator) }),
		("joinBeautyContestWindow", new[] { typeof(JoinBeautyContestWindow), typeof(TutorialGui) }),
		("playerPartySelector", new[] { typeof(PlayerPartySelector), typeof(TutorialGui) }),
		("partyWindow", new[] { typeof(PartyWindow), typeof(TutorialGui) }),
		("modalPopupText", new[] { typeof(ModalPopupText) }),
		("blende", new[] { typeof(TutorialGui) }),
		("cheatMenu", new[] { typeof(CheatMenu) }),
		("tutorialWindow", new[] { typeof(TutorialWindow) }),
		("tutorialWindow2", new[] { typeof(TutorialWindow) }),
		("languageWindow", new[] { typeof(Language) }),
		("RewardModalPopup", new[] { typeof(RewardModalPopup) }),
		("newBeautyContestWindow", new[] { typeof(BeautyContestWindow), typeof(Animator) }),
		("beautyContestTutorial", new[] { typeof(BeautyContestTutorial) }),
		("petViewWindow", new[] { typeof(PetViewWindow) }),
		("inviteOtherWaysPopup", new[] { typeof(InviteOtherWaysPopup) }),
		("multiFriendSelector", new[] { typeof(MultiFriendSelector) }),
		("fbInviteFriendsPopup", new[] { typeof(FbInviteFriendsPopup) }),
		("rankingMenu", new[] { typeof(RankingMenu) }),
		("levelUpPopup", new[] { typeof(LevelUpWindow) }),
		("closetWindow", new[] { typeof(Closet), typeof(Animator), typeof(TutorialGui) }),
		("giftShop", new[] { typeof(GiftShop) }),
		("giftWindow", new[] { typeof(GiftWindow), typeof(Animator) }),
		("assetBundlePopup", new[] { typeof(AssetBundlePopup) }),
		("assetBundleSmall", new[] { typeof(AssetBundlePopup) }),
		("userProfile", new[] { typeof(UserProfile) }),
		("friendsList", new[] { typeof(FriendsList) }),
		("photoDetails", new[] { typeof(PhotoWindow) }),
		("commentInput", new[] { typeof(CommentInput) }),
		("cardShopWindow", new[] { typeof(CardShopWindow) }),
		("likersList", new[] { typeof(LikeList) }),
		("rateUsPopup", new[] { typeof(RateUsPopup) }),
	};

	public static bool IsWindow(string name) { return windows.Any(w => w.scripts[0].Name == name); }

	/// <summary>The pets of the server's model, each a prefab with the pet's scripts.</summary>
	static readonly string[] petNames = { "cat", "dog", "bunny" };

	/// <summary>A window's prefab is named after its script, as the game's window events name it; a slot no script reads keeps its own name.</summary>
	public static string WindowPath(string slot)
	{
		var w = windows.FirstOrDefault(x => x.slot == slot);
		return "Windows/" + (w.scripts == null ? slot : w.scripts[0].Name);
	}

	/// <summary>
	/// Builds the scene for a backend at `backendUrl`; the objects wake (Awake) once all are wired,
	/// as a loaded scene does. A scene reload builds it again.
	/// </summary>
	public static _ Build(string backendUrl)
	{
		_.HttpsBackendUrl = backendUrl;
		Heyzap.HZIncentivizedAd.CallbackUrl = backendUrl + "/heyzap/incentivized";
		Engine.SceneLoader = name => { Engine.Reset(); Build(backendUrl); };
		// Every window is a Chui widget besides its scripts.
		foreach (var w in windows) Engine.RegisterPrefab(WindowPath(w.slot), w.scripts.Append(typeof(AnchoredWidget)).ToArray());
		// A window's tutorial hands are hidden until its TutorialGui shows one.
		foreach (var gui in windows.Where(w => w.scripts.Contains(typeof(TutorialGui))).Select(w => Resources.Load<GameObject>(WindowPath(w.slot)).GetComponent<TutorialGui>()))
			foreach (var hand in new[] { gui.handRightPoint, gui.handLeftPoint, gui.handTopRight, gui.handTap, gui.spinHand }) hand.SetActive(false);
		Engine.RegisterPrefab("GoogleAnalytics/GAv3release", typeof(GoogleAnalyticsV3));
		foreach (var pet in petNames) {
			Engine.RegisterPrefab("Pets/" + pet, typeof(PetInfo), typeof(Animator), typeof(PetBehaviour), typeof(PetMaterialsContainer));
			// The pet's clothes rig (head, body, legs) and its own outfits, ids 0 to 4, each without art here.
			var info = Resources.Load<GameObject>("Pets/" + pet).GetComponent<PetInfo>();
			var rig = info.clothes.GetComponent<PetSkinnedMeshContainer>();
			rig.clothesCopiers = new[] { "head", "body", "legs" }.Select(part => Engine.AddPart(info.clothes, part, typeof(SkinnedMeshCopier)).GetComponent<SkinnedMeshCopier>()).ToList();
			rig.meshRenders = rig.clothesCopiers.Select(c => c.GetComponent<SkinnedMeshRenderer>()).ToList();
			info.GetComponent<PetMaterialsContainer>().materials.Add(new PetMaterialsContainer.MaterialArray { bodyMat = new Material(Shader.Find("Pets/Body")), eyesMat = new Material(Shader.Find("Pets/Eyes")) });
			info.clothesDescription.desc = Enumerable.Range(0, 5).Select(i => new PetLevel.PetLevelDescription { head = new GameObject[0], body = new GameObject[0], legs = new GameObject[0], thingy = new GameObject[0] }).ToArray();
		}

		// The animator controllers are not here: the transitions that the game's StateMachineBehaviours wait for.
		var welcome = Resources.Load<GameObject>(WindowPath("welcomeWindow")).GetComponent<Animator>();
		welcome.AddBehaviour(new WelcomeWindowBehaviour());
		welcome.AddTransition("Close", "Closed");

		// The mini-game window's tutorial points at the window's own parts, whose blanks go; its fun and food bars hold
		// the window's bars (label, fill, mask, pointer, icon). The black button, the swipe collider, the pet catcher (the
		// tutorial's glasku catcher, which takes the taps on the pet) and the skip button are the tutorial's own.
		var miniPrefab = Resources.Load<GameObject>(WindowPath("miniGameWindow"));
		var miniWindow = miniPrefab.GetComponent<MiniGameWindow>();
		var miniTutorial = miniPrefab.GetComponent<MiniGameTutorial>();
		miniTutorial.spinButton = Replace(miniTutorial.spinButton, miniWindow.spinButton.gameObject);
		miniTutorial.gameWheel = Replace(miniTutorial.gameWheel, miniWindow.wheel.gameObject);
		miniTutorial.shopButton = Replace(miniTutorial.shopButton, miniWindow.shopButton.gameObject);
		miniTutorial.petButton = Replace(miniTutorial.petButton, miniWindow.petButton.gameObject);
		miniTutorial.giftsButton = Replace(miniTutorial.giftsButton, miniWindow.gifts);
		miniTutorial.petAndIsland = Replace(miniTutorial.petAndIsland, miniWindow.petIslandContainer.gameObject);
		miniTutorial.pet = Replace(miniTutorial.pet, miniWindow.petIslandContainer.pet);
		miniTutorial.scBar = Replace(miniTutorial.scBar, miniWindow.scBarInjector.gameObject);
		miniTutorial.energyBar = Replace(miniTutorial.energyBar, miniWindow.energyBarObj);
		miniTutorial.buttonEnergy = Replace(miniTutorial.buttonEnergy, miniWindow.addEnergyButton);
		miniTutorial.menu = Replace(miniTutorial.menu, miniWindow.menuHolder);
		foreach (var (bar, parts) in new[] { (miniTutorial.funBar, miniWindow.play), (miniTutorial.foodBar, miniWindow.food) })
			foreach (var part in new Component[] { parts.label, parts.progress, parts.mask, parts.sadPointer.transform, parts.iconObject }) part.transform.parent.SetParent(bar.transform, false);
		miniTutorial.glaskuCatcher.AddComponent<PetPetterCatcher>();
		// The window's soft-currency timer is the SC bar's own label (Initialize); the window holds none.
		UnityEngine.Object.DestroyImmediate(miniWindow.softCurrencyTime.transform.parent.gameObject);
		miniWindow.softCurrencyTime = null;
		// The contest tutorial points at the window's energy bar (its spin background) and shop button.
		var sendPet = miniPrefab.GetComponent<SendPetTutorial>();
		sendPet.energyBar = Replace(sendPet.energyBar, miniWindow.energyBarObj);
		Engine.AddPart(sendPet.energyBar, "bg_spin");
		sendPet.shopButton = Replace(sendPet.shopButton, miniWindow.shopButton.gameObject);

		// The wheel: its disc (Wheel with one ending, and the disc's animator), its eight slots in order, the four
		// coin bursts, and its links to the window, the spin button and the pet's holder.
		var gameWheel = miniWindow.wheel;
		gameWheel.miniGame = miniPrefab;
		gameWheel.spin = miniWindow.spinButton.gameObject;
		gameWheel.animal = miniWindow.petIslandContainer.pet;
		gameWheel.actions = new[] { "sc1", "sc2", "sc3", "sc4", "food", "energy", "party", "bc" };
		gameWheel.particles = Enumerable.Range(1, 4).Select(i => Engine.AddPart(gameWheel.gameObject, "coins" + i, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
		// The coin bursts play once, from Play.
		foreach (var coins in gameWheel.particles) { coins.loop = false; coins.playOnAwake = false; }
		var disc = Engine.AddPart(gameWheel.wheel, "disc", typeof(Wheel), typeof(Animator)).GetComponent<Wheel>();
		disc.endings = new System.Collections.Generic.List<Wheel.EndAnimation> { new Wheel.EndAnimation { clip = disc.startClip, trigger = "End", weight = 1f } };

		// The shops' pack templates (the gift shop's cards, the soft-currency shop's items) hold an icon per pack size (no art here).
		var packIcons = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(4, 4)).ToArray();
		var giftShop = Resources.Load<GameObject>(WindowPath("giftShop")).GetComponent<GiftShop>();
		foreach (var card in new[] { giftShop.coinsCard, giftShop.energyCard }) {
			var shopCard = card.GetComponent<ShopCard>();
			shopCard.softCurrencyTextures = shopCard.energyTextures = packIcons;
		}
		var packItem = Resources.Load<GameObject>(WindowPath("softCurrencyShopWindow")).GetComponent<SoftCurrencyShop>().packPrefab.GetComponent<ShopPackItem>();
		packItem.softCurrencyTextures = packItem.energyTextures = packIcons;

		// The SC bar (stars, coins, the "+" add button) is the one sub-prefab that the mini-game window's and the gift shop's injectors hold.
		Engine.RegisterPrefab("UI/SCBar", typeof(SCBarContainer));
		var scBar = Resources.Load<GameObject>("UI/SCBar");
		scBar.GetComponent<SCBarContainer>().addButton.gameObject.AddComponent<AddButton>();
		foreach (var injector in new[] { miniWindow.scBarInjector, giftShop.scBarInjector }) {
			UnityEngine.Object.DestroyImmediate(injector.prefab.transform.parent.gameObject);
			injector.prefab = scBar;
		}

		// The gift window: three badge slots, the level bar its injector holds, its tap hint hidden, and the gift boxes, whose
		// controller falls on "Open", ejects a card on "Eject" and hides on "Hide", each clip a second long, telling
		// the window at each state's end.
		var giftWindow = Resources.Load<GameObject>(WindowPath("giftWindow")).GetComponent<GiftWindow>();
		giftWindow.badges = Enumerable.Range(0, 3).Select(i => Engine.AddPart(giftWindow.gameObject, "badge" + i, typeof(BadgeItem))).ToArray();
		Engine.AddPart(giftWindow.levelUpBarInjector, "levelUpBar", typeof(LevelUpBar), typeof(Animator));
		giftWindow.tapToContinue.SetActive(false);
		// The preview, which opening the gift turns off (cardWindow), holds the header, the buttons and the reward slots,
		// each slot its amount.
		giftWindow.header.transform.parent.SetParent(giftWindow.cardWindow.transform, false);
		foreach (var (slot, amount) in new (GameObject, Component)[] { (giftWindow.goldContainer, giftWindow.scReward), (giftWindow.energySlot, giftWindow.energyReward),
			(giftWindow.cardSlot, giftWindow.cardCount), (giftWindow.prettyCards, giftWindow.prettyCardsCount), (giftWindow.beautifulCards, giftWindow.beautifulCardsCount),
			(giftWindow.gorgeousCards, giftWindow.gorgeousCardsCount) }) {
			amount.transform.parent.SetParent(slot.transform, false);
			slot.transform.parent.SetParent(giftWindow.cardWindow.transform, false);
		}
		foreach (var part in new Component[] { giftWindow.closeButton, giftWindow.buyButton }) part.transform.parent.SetParent(giftWindow.cardWindow.transform, false);
		foreach (var box in new[] { "gift_timed", "gift_sc", "gift_gold" }) {
			Engine.RegisterPrefab("UI/GiftShop/prefabs/" + box, typeof(Animator));
			var boxAnimator = Resources.Load<GameObject>("UI/GiftShop/prefabs/" + box).GetComponent<Animator>();
			boxAnimator.AddBehaviour(new GiftBoxFallen(), "Fall");
			boxAnimator.AddBehaviour(new GiftBoxBehaviour(), "Eject");
			boxAnimator.AddBehaviour(new GiftBoxHideBehaviour(), "Hide");
			boxAnimator.AddBehaviour(new GiftBoxSoundBehaviour());
			foreach (var state in new[] { "Open", "Eject", "Hide" }) boxAnimator.AddTransition(state, state == "Open" ? "Fall" : state);
			boxAnimator.AddClip("Fall", 1f, "Landed");
			boxAnimator.AddClip("Eject", 1f, "Out");
			boxAnimator.AddClip("Hide", 1f, "Hidden");
		}
		var cardShop = Resources.Load<GameObject>(WindowPath("cardShopWindow")).GetComponent<CardShopWindow>();
		cardShop.badges = Enumerable.Range(0, 3).Select(i => Engine.AddPart(cardShop.gameObject, "badge" + i, typeof(BadgeItem))).ToArray();
		foreach (var badge in cardShop.badges) badge.SetActive(false);
		// The reward popup's row: its amount and its icon.
		var rewardRow = Resources.Load<GameObject>(WindowPath("RewardModalPopup")).GetComponent<RewardModalPopup>().rewardRow;
		Engine.AddPart(rewardRow, "amount", typeof(PetTextContent));
		Engine.AddPart(rewardRow, "icon", typeof(QuadContent));
		// The inbox's message row: its text and the button that opens the message's gifts.
		var messageRow = Resources.Load<GameObject>(WindowPath("notificationsWindow")).GetComponent<NotificationsWindow>().messageRow;
		Engine.AddPart(messageRow, "text", typeof(PetTextContent));
		Engine.AddPart(messageRow, "giftsButton", typeof(PetButton));

		// The Facebook connect offers' reward labels: each prefab text holds the "[value]" that Init fills.
		var connectOffer = Resources.Load<GameObject>(WindowPath("fbConnectPopup")).GetComponent<FbConnectPopup>();
		var inviteOffer = Resources.Load<GameObject>(WindowPath("fbInviteFriendsPopup")).GetComponent<FbInviteFriendsPopup>();
		foreach (var label in new[] { connectOffer.energyLabel, connectOffer.startLabel, connectOffer.coinLabel, inviteOffer.energyLabel, inviteOffer.startLabel, inviteOffer.coinLabel }) label.text = "[value]";

		SocialPrefabs();
		ContestPrefabs();
		ClosetPrefabs();
		UpgradeShopPrefabs();

		var scene = new GameObject("Game");
		scene.SetActive(false);

		var catalogue = Add<WindowsCatalogue>(scene, "WindowsCatalogue");
		foreach (var f in typeof(WindowsCatalogue).GetFields().Where(f => f.FieldType == typeof(WindowsCatalogue.Window)))
			f.SetValue(catalogue, new WindowsCatalogue.Window { path = WindowPath(f.Name) });

		var game = Add<_>(scene, "_");
		game._service = game.gameObject.AddComponent<Service>();
		game._windowsCatalogue = catalogue.gameObject;
		game._windowManager = Add<WindowManager>(scene, "WindowManager");
		game._audioManager = Add<AudioManager>(scene, "AudioManager");
		game._audioManager.musicManager = Add<MusicManager>(game._audioManager.gameObject, "MusicManager");
		game._pets = Add<Pets>(scene, "Pets");
		game._pets.pets = petNames.Select(p => new Pets.Pet { name = p, assetName = p + "_prefab", path = "Pets/" + p }).ToArray();
		game._tweener = Add<Tweener>(scene, "Tweener");
		game.touchBlocker = Add<AnchoredWidget>(scene, "TouchBlocker").gameObject;
		game.root = Add<Root>(scene, "Root").gameObject;
		game._perspectiveCamera = Add<Camera>(scene, "PerspectiveCamera");
		game.root.GetComponent<Root>().slaveCameras.Add(Add<Camera>(game.root, "UICamera"));
		// The cloud transition sits on the UI root, whose cameras it reads.
		game._windowManager.cloudTransition = game.root.AddComponent<CloudTransition>();
		game.fpsCounter = Add<FpsCounter>(scene, "FpsCounter").gameObject;
		Add<SharedItemsCollection>(scene, "SharedItems");
		Add<BezierCurve>(scene, "cardStatsContainer");
		Engine.FillPlaceholders(scene);

		scene.SetActive(true);
		return game;
	}

	/// <summary>What the party, profile, list and ranking prefabs hold that blanks cannot stand for.</summary>
	static void SocialPrefabs()
	{
		// The party window's rhythm game (its own prefab): four lanes, each a straight curve one unit up, with
		// its lane model, tap button, bubble and pop burst.
		Engine.RegisterPrefab("Party/MusicMiniGame", typeof(MusicMiniGame));
		var music = Resources.Load<GameObject>("Party/MusicMiniGame");
		var game = music.GetComponent<MusicMiniGame>();
		Func<string, GameObject[]> four = part => Enumerable.Range(0, 4).Select(i => Engine.AddPart(music, part + i)).ToArray();
		game.lanes = four("lane").ToList();
		foreach (var lane in game.lanes) lane.AddComponent<BezierCurve>().points = new[] { Vector3.zero, new Vector3(0, 1, 0) };
		game.lanesModels = four("laneModel").ToList();
		game.buttons = four("laneButton").ToList();
		game.musicObjectGenerator.musicDots = four("bubble");
		game.musicObjectGenerator.poppingParticles = four("burst");
		Resources.Load<GameObject>(WindowPath("partyWindow")).GetComponent<PartyWindow>().minigameToCreate = music;

		// The lists' scrolls move their rows with a vertical row manager, four rows of 270 high.
		foreach (var scroll in new[] {
			Resources.Load<GameObject>(WindowPath("rankingMenu")).GetComponent<RankingMenu>().masterScroll,
			Resources.Load<GameObject>(WindowPath("friendsList")).GetComponent<FriendsList>().masterScroll,
			Resources.Load<GameObject>(WindowPath("likersList")).GetComponent<LikeList>().masterScroll,
			Resources.Load<GameObject>(WindowPath("multiFriendSelector")).GetComponent<MultiFriendSelector>().masterScroll }) {
			scroll.manager = Engine.AddPart(scroll.gameObject, "rows", typeof(AxisYItemManager), typeof(AnchoredWidget), typeof(BoxCollider)).GetComponent<AxisYItemManager>();
			FixedSize(scroll.manager.GetComponent<AnchoredWidget>(), 1000, 4 * 270);
		}

		// The profile: the header's five stat tiles (pets, friends, ranking, items, contests) with their icons, and
		// each section injected from its own prefab: photo pages of two, item pages of two, ranking history of three.
		var profile = Resources.Load<GameObject>(WindowPath("userProfile")).GetComponent<UserProfile>();
		profile.profileHeader.statsItemsInjectors = Enumerable.Range(0, 5).Select(i => Engine.AddPart(profile.profileHeader.gameObject, "stat" + i)).ToArray();
		profile.profileHeader.statsItemTextures = Enumerable.Range(0, 5).Select(i => (Texture)new Texture2D(64, 64)).ToArray();
		foreach (var (slot, type, width, height) in new[] {
			(profile.bestPhotosElement, typeof(BestPhotoElement), 2 * 420f, 520f), (profile.newPhotosElement, typeof(BestPhotoElement), 2 * 420f, 520f),
			(profile.bestItemsElement, typeof(BestItemsElement), 2 * 638f, 800f), (profile.rankingElement, typeof(RankingRankElement), 1200f, 3 * 200f) }) {
			Engine.RegisterPrefab("Profile/" + slot.name, type);
			var section = Resources.Load<GameObject>("Profile/" + slot.name);
			FixedSize(((ProfileElement)section.GetComponent(type)).slotsManager.itemManager.gameObject.AddComponent<AnchoredWidget>(), width, height);
			slot.AddComponent<Injector>().prefab = section;
		}
		// The best items' card: its three badge slots inject a badge.
		Engine.RegisterPrefab("Profile/Badge", typeof(BadgeItem));
		Engine.RegisterPrefab("Profile/ItemCard", typeof(CardElement), typeof(AnchoredWidget));
		var card = Resources.Load<GameObject>("Profile/ItemCard").GetComponent<CardElement>();
		foreach (var badge in new[] { card.slotIBadge, card.slotIIBadge, card.slotIIIBadge }) badge.AddComponent<Injector>().prefab = Resources.Load<GameObject>("Profile/Badge");
		Resources.Load<GameObject>("Profile/bestItemsElement").GetComponent<BestItemsElement>().slotsManager.itemManager.contentPrefab = card.gameObject;

		// The mini-game window's slide-out menu, with its inbox count.
		Engine.AddPart(Resources.Load<GameObject>(WindowPath("miniGameWindow")).GetComponent<MiniGameWindow>().menuHolder, "menu", typeof(MenuMenu), typeof(Animator));

		// The photo window's comments page: its first row is the "write a comment" area, the comments follow it.
		var photo = Resources.Load<GameObject>(WindowPath("photoDetails")).GetComponent<PhotoWindow>();
		photo.commentsContainer.AddComponent<PetPackLayout>().itemsToPack.Add(photo.sendCommentClickableArea);
	}

	/// <summary>What the contest prefabs hold that blanks cannot stand for.</summary>
	static void ContestPrefabs()
	{
		// Each pet prefab names its pet.
		foreach (var pet in petNames) Resources.Load<GameObject>("Pets/" + pet).GetComponent<PetInfo>().petName = pet;

		// The pet chooser's contest and must-unlock panels start hidden.
		var chooser = Resources.Load<GameObject>(WindowPath("petChooserWindow")).GetComponent<PetChooserWindow>();
		chooser.isInContestWindow.SetActive(false);
		chooser.mustUnlockMiniWindow.SetActive(false);

		// The contest stages (a bundle prefab per contest theme): the stage with the pet's and the gadget's spots.
		foreach (var theme in new[] { "cute", "elegant", "party", "sporty" }) {
			Engine.RegisterPrefab(theme, typeof(ChangeBcStage));
			var stage = Resources.Load<GameObject>(theme);
			Engine.AddPart(stage, "petCenter_pos");
			Engine.AddPart(stage, "petGadget_pos");
		}

		// The closet's contest header: three requirement rows (each a widget holding the row with its blink animator)
		// and the spots for one, two or three rows.
		var closet = Resources.Load<GameObject>(WindowPath("closetWindow")).GetComponent<Closet>();
		var header = closet.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>();
		header.requirements = Enumerable.Range(0, 3).Select(i => {
			var row = Engine.AddPart(header.gameObject, "requirement" + i, typeof(AnchoredWidget));
			Engine.AddPart(row, "row", typeof(BCRequierment), typeof(Animator), typeof(AnchoredWidget));
			return row;
		}).ToArray();
		header.slotII = Enumerable.Range(0, 2).Select(i => Engine.AddPart(header.gameObject, "slotII" + i)).ToArray();
		header.slotIII = Enumerable.Range(0, 3).Select(i => Engine.AddPart(header.gameObject, "slotIII" + i)).ToArray();
		// The closet's pet camera renders the contest photo into its texture.
		closet.petCamera.targetTexture = new RenderTexture(256, 256, 24);
	}

	static void ClosetPrefabs()
	{
		var closet = Resources.Load<GameObject>(WindowPath("closetWindow")).GetComponent<Closet>();
		// The category buttons, Heads to Skins, each in a slot of its column, each with a notification dot.
		var holder = closet.categoryHolder;
		holder.categoryButtons = Enumerable.Range(0, 7).Select(i => Engine.AddPart(Engine.AddPart(holder.gameObject, "slot" + i), "categoryButton" + i, typeof(AnchoredWidget))).ToArray();
		holder.categoryNotfications = Enumerable.Range(0, 7).Select(i => Engine.AddPart(holder.gameObject, "notification" + i)).ToArray();
		// The shop bottom: the balloon's four upgrade items, the chooser's category buttons (five parts and the pet avatar), the five sashes.
		var bottom = closet.shopBottom.GetComponent<ShopBottomCloset>();
		bottom.ballon.items = Enumerable.Range(1, 4).Select(i => Engine.AddPart(bottom.ballon.gameObject, "item" + i, typeof(ShopItemCloset))).ToArray();
		// The balloon holds no unlock tutorial: the game adds its own while a new pet can be unlocked.
		Engine.Complete(bottom.ballon.gameObject);
		bottom.chooser.categoryButtons = Enumerable.Range(0, 6).Select(i => Engine.AddPart(bottom.chooser.gameObject, "categoryButton" + i, typeof(InsideColoringController), typeof(Animator)).GetComponent<InsideColoringController>()).ToArray();
		var sashes = Engine.AddPart(bottom.chooser.backgroundSash, "sashes", typeof(SashKeeper)).GetComponent<SashKeeper>();
		sashes.sashes = Enumerable.Range(0, 5).Select(i => Engine.AddPart(sashes.gameObject, "sash" + i, typeof(Animator))).ToArray();
		// The item scroll, four tiles wide: a horizontal manager pooling item tiles.
		Engine.RegisterPrefab("Closet/DynamicItem", typeof(DynamicItem), typeof(AnchoredWidget), typeof(BoxCollider));
		Engine.RegisterPrefab("Closet/ItemScrollElement", typeof(ItemScrollElement), typeof(AnchoredWidget), typeof(MeshRenderer));
		var manager = Engine.AddPart(closet.masterScroll.gameObject, "manager", typeof(AxisXitemManager), typeof(AnchoredWidget), typeof(BoxCollider)).GetComponent<AxisXitemManager>();
		manager.emptyDynamic = Resources.Load<GameObject>("Closet/DynamicItem").GetComponent<DynamicItem>();
		manager.contentPrefab = Resources.Load<GameObject>("Closet/ItemScrollElement");
		// The tile's level-up sign holds its label.
		var tile = manager.contentPrefab.GetComponent<ItemScrollElement>();
		tile.levelUpText.transform.parent.SetParent(tile.levelUp.transform, false);
		closet.masterScroll.manager = manager;
		closet.masterScroll.GetComponent<AnchoredWidget>().Width = manager.GetComponent<AnchoredWidget>().Width = 4 * 315f;
		// The unlock balloon the closet's injector holds.
		closet.ballonWithUnlock.prefab.GetComponent<SimpleBallon>();
		// The item card window: the big card its injector holds.
		var levelUp = Resources.Load<GameObject>(WindowPath("levelUpPopup")).GetComponent<LevelUpWindow>();
		Engine.AddPart(levelUp.cardInjector, "card", typeof(CardContentContainer));
	}

	/// <summary>What the upgrade shop, the lottery and the share-item chooser prefabs hold that blanks cannot stand for.</summary>
	static void UpgradeShopPrefabs()
	{
		// The upgrade shop: a row per body part in PetUpgrades order (Head, Body, Legs, Thingy, Island) inside its
		// snap scroll, which covers the window; each row holds the slots of levels 1 to 4 and the shared item's slot,
		// each slot a 200-wide button holding the item with its icon, price label and bought sign.
		var shop = Resources.Load<GameObject>(WindowPath("upgradeShopWindow")).GetComponent<UpgradeShop>();
		shop.scroll.gameObject.AddComponent<AnchoredWidget>();
		shop.upgradeRows = Enumerable.Range(0, 5).Select(r => {
			var row = Engine.AddPart(shop.scroll.gameObject, "row" + r, typeof(UpgradeRow), typeof(AnchoredWidget)).GetComponent<UpgradeRow>();
			Func<string, GameObject> slot = name => {
				var s = Engine.AddPart(row.gameObject, name, typeof(AnchoredWidget));
				FixedSize(s.GetComponent<AnchoredWidget>(), 200, 200);
				Engine.AddPart(Engine.AddPart(s, "item", typeof(UpgradeItem)), "container", typeof(UpgradeItemContainer));
				return s;
			};
			row.upgradesParents = Enumerable.Range(1, 4).Select(i => slot("level" + i)).ToArray();
			row.shareItemParent = slot("shared");
			return row;
		}).ToArray();

		// The lottery machine: the button's press slides the balls out, the ball opens on "OpenBall"; each clip (a
		// second) ends with its event to the balls.
		Engine.RegisterPrefab("machine_prefab", typeof(Animator), typeof(BallsContainer));
		var machine = Resources.Load<GameObject>("machine_prefab").GetComponent<Animator>();
		machine.AddTransition("buttonPress", "Slide");
		machine.AddClip("Slide", 1f, null, "SingnalEndSlide");
		machine.AddTransition("OpenBall", "OpenBall");
		machine.AddClip("OpenBall", 1f, null, "SignalEnd");

		// The share-item chooser: its cell prefab (300 wide), the snap scroll covering the window, and the equipped
		// label's icon.
		var chooser = Resources.Load<GameObject>(WindowPath("shareItemChooser")).GetComponent<ShareItemChooser>();
		Engine.RegisterPrefab("UpgradeShop/ShareItem", typeof(ShareItemRep), typeof(AnchoredWidget), typeof(BoxCollider));
		chooser.shareItemPrefab = Resources.Load<GameObject>("UpgradeShop/ShareItem");
		FixedSize(chooser.shareItemPrefab.GetComponent<AnchoredWidget>(), 300, 300);
		chooser.scrollStep.gameObject.AddComponent<AnchoredWidget>();
		Engine.AddPart(Engine.AddPart(chooser.equippedLabel, "label"), "Icon", typeof(AnchoredWidget));
	}

	/// <summary>A widget of a fixed size, whatever its parent's: its anchors at the parent's centre.</summary>
	static void FixedSize(AnchoredWidget widget, float width, float height)
	{
		widget.leftAnchor = new Anchor(0.5f) { offset = -width / 2 };
		widget.rightAnchor = new Anchor(0.5f) { offset = width / 2 };
		widget.bottomAnchor = new Anchor(0.5f) { offset = -height / 2 };
		widget.topAnchor = new Anchor(0.5f) { offset = height / 2 };
	}

	/// <summary>A script's reference pointed at the window's own part: the blank it held goes, with its holder.</summary>
	static GameObject Replace(GameObject blank, GameObject part)
	{
		UnityEngine.Object.DestroyImmediate(blank.transform.parent.gameObject);
		return part;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}
}
