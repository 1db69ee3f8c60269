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
		("miniGameWindow", new[] { typeof(MiniGameWindow), typeof(MiniGameTutorial), typeof(TutorialGui), typeof(Animator) }),
		("choosePetWindow", new[] { typeof(ChoosePetWindow) }),
		("softCurrencyShopWindow", new[] { typeof(SoftCurrencyShop) }),
		("chooseClothesWindow", new[] { typeof(ChooseClothesWindow) }),
		("fbConnectPopup", new[] { typeof(FbConnectPopup) }),
		("welcomeWindow", new[] { typeof(WelcomeWindow), typeof(Animator) }),
		("fbModalPopup", new[] { typeof(FBModalPopup) }),
		("settingsPopup", new[] { typeof(SettingsWindow) }),
		("modal2Popup", new[] { typeof(Modal2Popup) }),
		("upgradeShopWindow", new[] { typeof(UpgradeShop), typeof(TutorialGui), typeof(Animator) }),
		("shareItemLottery", new[] { typeof(ShareItemLottery) }),
		("shareItemChooser", new[] { typeof(ShareItemChooser) }),
		("infoPopup", new[] { typeof(InfoPopup) }),
		("tryAgainPopup", new[] { typeof(TryAgainPopup) }),
		("chooseNamePopup", new[] { typeof(ChooseNamePopup) }),
		("invitePopup", new[] { typeof(InvitePopup) }),
		("visitFriendWindow", new[] { typeof(VisitFriendWindow) }),
		("fbConnectSuccess", new[] { typeof(FbConnectSuccess) }),
		("petChooserWindow", new[] { typeof(PetChooserWindow), typeof(UnlockPetTutorial) }),
		("beautyContestWindow", new[] { typeof(BeautyContestWindow) }),
		("joinBeautyContestWindow", new[] { typeof(JoinBeautyContestWindow) }),
		("playerPartySelector", new[] { typeof(PlayerPartySelector), typeof(TutorialGui) }),
		("partyWindow", new[] { typeof(PartyWindow), typeof(TutorialGui) }),
		("modalPopupText", new[] { typeof(ModalPopupText) }),
		("blende", new[] { typeof(TutorialGui) }),
		("cheatMenu", new[] { typeof(CheatMenu) }),
		("tutorialWindow", new[] { typeof(TutorialWindow) }),
		("tutorialWindow2", new[] { typeof(TutorialWindow) }),
		("languageWindow", new[] { typeof(Language) }),
		("RewardModalPopup", new[] { typeof(RewardModalPopup) }),
		("newBeautyContestWindow", new[] { typeof(BeautyContestWindow) }),
		("beautyContestTutorial", new[] { typeof(BeautyContestTutorial) }),
		("petViewWindow", new[] { typeof(PetViewWindow) }),
		("inviteOtherWaysPopup", new[] { typeof(InviteOtherWaysPopup) }),
		("multiFriendSelector", new[] { typeof(MultiFriendSelector) }),
		("fbInviteFriendsPopup", new[] { typeof(FbInviteFriendsPopup) }),
		("rankingMenu", new[] { typeof(RankingMenu) }),
		("levelUpPopup", new[] { typeof(LevelUpWindow) }),
		("closetWindow", new[] { typeof(Closet) }),
		("giftShop", new[] { typeof(GiftShop) }),
		("giftWindow", new[] { typeof(GiftWindow) }),
		("assetBundlePopup", new[] { typeof(AssetBundlePopup) }),
		("assetBundleSmall", new[] { typeof(AssetBundlePopup) }),
		("userProfile", new[] { typeof(UserProfile) }),
		("friendsList", new[] { typeof(FriendsList) }),
		("photoDetails", new[] { typeof(PhotoWindow) }),
		("commentInput", new[] { typeof(CommentInput) }),
		("cardShopWindow", new[] { typeof(CardShopWindow) }),
		("likersList", new[] { typeof(LikeList) }),
	};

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
		Engine.SceneLoader = name => { Engine.Reset(); Build(backendUrl); };
		foreach (var w in windows) Engine.RegisterPrefab(WindowPath(w.slot), w.scripts);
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

		var scene = new GameObject("Game");
		scene.SetActive(false);

		var catalogue = Add<WindowsCatalogue>(scene, "WindowsCatalogue");
		foreach (var f in typeof(WindowsCatalogue).GetFields().Where(f => f.FieldType == typeof(WindowsCatalogue.Window)))
			f.SetValue(catalogue, new WindowsCatalogue.Window { path = WindowPath(f.Name) });

		var game = Add<_>(scene, "_");
		game._service = game.gameObject.AddComponent<Service>();
		game._windowsCatalogue = catalogue.gameObject;
		game._windowManager = Add<WindowManager>(scene, "WindowManager");
		game._windowManager.cloudTransition = Add<CloudTransition>(game._windowManager.gameObject, "CloudTransition");
		game._audioManager = Add<AudioManager>(scene, "AudioManager");
		game._audioManager.musicManager = Add<MusicManager>(game._audioManager.gameObject, "MusicManager");
		game._pets = Add<Pets>(scene, "Pets");
		game._pets.pets = petNames.Select(p => new Pets.Pet { name = p, assetName = p + "_prefab", path = "Pets/" + p }).ToArray();
		game._tweener = Add<Tweener>(scene, "Tweener");
		game.touchBlocker = Add<AnchoredWidget>(scene, "TouchBlocker").gameObject;
		game.root = Add<Root>(scene, "Root").gameObject;
		game._perspectiveCamera = Add<Camera>(scene, "PerspectiveCamera");
		game.root.GetComponent<Root>().slaveCameras.Add(Add<Camera>(game.root, "UICamera"));
		game.fpsCounter = Add<FpsCounter>(scene, "FpsCounter").gameObject;
		Add<SharedItemsCollection>(scene, "SharedItems");
		Add<BezierCurve>(scene, "cardStatsContainer");
		Engine.FillPlaceholders(scene);

		scene.SetActive(true);
		return game;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}
}
