/*
 * Runs the pet dressing screen in three modes: the shop, the pre-contest closet and the my-pets
 * view, with the mode held in currentState. One of the three Init methods sets the pet, the
 * headers and bottoms, and the scroll items. Category buttons then refill the scroll through
 * GetItemsOfCategory and InitWithItems. The Set* methods write into clothesModel and dress the pet
 * again, usually one frame later through coroutines. currentPetName, currentCategory, petsInBc and
 * the cached _bcClothesModel are shared by most methods. Closing saves clothes to the server, and
 * contest sending renders the pet to a JPEG and joins the contest.
 */
using System.Collections;
using System.Collections.Generic;
using Chui;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Most members branch on currentState, so one of the Init methods has to run before selection,
/// card or send logic is used.
/// </summary>
public class Closet : MonoBehaviour
{
  public enum ClosetType
  {
    ClosetShop,
    ClosetBeforeBc,
    ClosetMyPets
  }

  /// <summary>
  /// Member order is load-bearing: InitButtons casts each button index to this enum, and
  /// changeAlfaOfCategoryButtons compares the enum's int value with the index, so button i must
  /// correspond to member i.
  /// </summary>
  public enum ClosetCategories
  {
    Heads,
    Clothes,
    Shoes,
    Gadget,
    Island,
    Pet,
    Skins
  }

  public ClosetType currentState = ClosetType.ClosetShop;
  public List<string> contestThemes;
  private GameObject background;
  /// <summary>
  /// Assigned only by InitBackground from the contest background prefab; SetPetOnPlatform does
  /// nothing while it is null.
  /// </summary>
  private ChangeBcStage stateHolder;
  public CategoryButtonsHolder categoryHolder;
  public GameObject quitButton;
  public GameObject cardContainerInjector;
  /// <summary>
  /// Looked up lazily in SetUpCard once the injector has built its instance; several callers test
  /// it for null before use.
  /// </summary>
  private CardContentContainer cardContainer;
  public PetTextContent glamourPointsCounter;
  private GameObject currentPetInstance;
  private string currentPetName;
  private string currentBackgroundName;
  /// <summary>
  /// Written only by GetItemsOfCategory, so it changes each time the scroll is refilled for a
  /// category.
  /// </summary>
  private ClosetCategories currentCategory;
  private int currentBCModelId;
  private int currentBCId;
  public ClothesModel _bcClothesModel;
  public DynamicScroll masterScroll;
  public GameObject beforeBCBottom;
  public GameObject shopBottom;
  public GameObject beforeBCHeader;
  public GameObject shopHeader;
  public GameObject myPetsHeader;
  public Injector ballonWithPetReturnTime;
  public Injector ballonWithUnlock;
  public PetButton bigBottomRightButton;
  public GameObject petFromOtherMenu;
  /// <summary>
  /// A rarity or badge name chosen in the contest header; when empty, prepareShareItemCategory
  /// lists every owned item.
  /// </summary>
  private string nameFilter = string.Empty;
  /// <summary>
  /// Holds "shop" or "card"; SwitchBottoms fires its slide animations only when this value changes.
  /// </summary>
  private string currentBotttom = "shop";
  public PetAndIslandContainer petAndIslandContainer;
  public GameObject cardFrame;
  public GameObject gui;
  private GameObject curtainInstance;
  public GameObject joinBcButton;
  public GameObject shirtButtonBack;
  public GameObject shirtButtonNext;
  public PetTextContent shirtName;
  /// <summary>
  /// While false, Awake hides the shirt browse buttons and label and attaches no handlers to them.
  /// </summary>
  private bool debugShirts = false;
  public PetsInBCResponse petsInBc;
  /// <summary>
  /// Ids held here are removed from newSharedItems by UpdateNewList when the closet closes.
  /// </summary>
  public HashSet<string> itemsClicked;
  public Camera petCamera;
  public MiniGameWindow.Spline pawnSpline;
  /// <summary>
  /// Item id last shown on the card; the level-up popup opens for it, and SetUpCard shows it again
  /// when that popup closes.
  /// </summary>
  private int currentCardId = 5;
  public GameObject splines;

  /// <summary>
  /// Raised with a CategoryName by the category button handlers before the category is actually
  /// switched.
  /// </summary>
  public event EventHandler onCategoryChange;

  /// <summary>
  /// Raised only through InvokeOnItemSelection, which pairs the current category with the given id.
  /// </summary>
  public event EventHandler onItemSelection;

  /// <summary>
  /// Local scale of the freshly instantiated contest pet, restored after the pet is reparented to
  /// the stage anchor.
  /// </summary>
  private Vector3 currentPetPrefabScale;

  /// <summary>
  /// In contest mode the model is fetched once and cached in _bcClothesModel, so changes stay on
  /// that one instance until SetPet swaps it or ChangeState clears it. In the other modes, a pet
  /// with no saved clothes gets a new empty model on every read, so edits to it are not kept.
  /// </summary>
  public ClothesModel clothesModel
  {
    get
    {
      if (currentState == ClosetType.ClosetBeforeBc)
      {
        if (_bcClothesModel == null)
        {
          // An empty pet name falls back to the player's active pet; InitClosetBC empties the name
          // before the contest item list is built, so this fallback is reached there.
          var petName = (string.IsNullOrEmpty(this.getCurrentPetName())) ? _.player.Pet : this.getCurrentPetName();
          _bcClothesModel = _.player.playerData.clothes[petName];
        }

        return _bcClothesModel;
      }
      else
      {
        if (_.player.playerData.clothes.ContainsKey(this.getCurrentPetName()))
        {
          return _.player.playerData.clothes[this.getCurrentPetName()];
        }
        else
        {
          return new ClothesModel();
        }
      }
    }
  }

  void OnDestroy()
  {
    Destroy(this.curtainInstance);
  }

  /// <summary>
  /// Touch is blocked until the contest list arrives, because the balloons, DecideCurrentPet and
  /// preparePetData all read petsInBc.
  /// </summary>
  void Awake()
  {
    this.itemsClicked = new HashSet<string>();
    // Player data is refreshed from the server, and the category notification markers are then
    // recomputed from it.
    _.endpoints.GetPlayerData(cb =>
     {
       _.UpdatePlayerData(cb, false);
       categoryHolder.SetCategoriesNotficationsActive();
     });

    // Quit closes the closet from the shop and my-pets modes; from contest mode it returns to the
    // shop instead.
    quitButton.GetEventHandlers().onClicked.Set((ti) =>
     {
       _.audioManager.playAudio("Button_regular");

       if (this.currentState != ClosetType.ClosetBeforeBc) this.CloseMe();
       else this.ChangeState(ClosetType.ClosetShop);
       return true;
     });

    // The card opens the level-up popup only for pets the player has ever owned. The closet GUI is
    // hidden meanwhile, and on close the card, glamour counter and visible scroll items are
    // refreshed, since a level-up can change all three.
    cardFrame.GetEventHandlers().onClicked.Set((ti) =>
        {
          if (_.player.playerData.getAllPetsEver().ContainsKey(currentPetName))
          {
            this.gui.SetActive(false);
            _.windowManager.OpenWindow(_.WindowsCatalogue.levelUpPopup).GetComponent<LevelUpWindow>().Init(category: this.currentCategory, pet: this.getCurrentPetName(), itemId: this.currentCardId, onClose: () =>
               {
                 this.gui.SetActive(true);
                 SetUpCard(this.currentCardId);
                 this.SetGlamourValue();
                 masterScroll.RevalidateVisbleElements();
               });

          }
          return true;
        });

    // Any open tutorial blende is hidden before contest selection opens, so the highlight does not
    // stay over the join window.
    joinBcButton.GetComponentInChildren<PetButton>().OnClicked.Set((d) =>
    {
      var blendeWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.blende);
      if (blendeWindow != null)
      {
        var blende = blendeWindow.GetComponent<TutorialGui>();
        blende.Hide();
      }
      this.OpenBCSelection();
      return false;
    });

    _.BlockTouch();
    _.endpoints.GetPetsInBC(cb =>
    {
      this.petsInBc = cb;
      _.EnableTouch();
      this.SetBallons();
      // At the shop step of the contest tutorial, the step advances, the blende window moves to
      // the front and the hand points at the join button's first child.
      if (_.bcTutorialStep == SendPetTutorial.BcTutorial.ShowShop)
      {
        _.ChangeBcStep(SendPetTutorial.BcTutorial.ShowBcButton);
        var blendeWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.blende);
        _.windowManager.MoveToFront(blendeWindow);
        var blende = blendeWindow.GetComponent<TutorialGui>();
        blende.Highlight(this.joinBcButton);
        blende.ShowHandRightPoint(this.joinBcButton.transform.GetChild(0).gameObject);
      }

    });

    shirtButtonBack.SetActive(debugShirts);
    shirtButtonNext.SetActive(debugShirts);
    this.shirtName.gameObject.SetActive(debugShirts);
    if (debugShirts)
    {
      shirtButtonNext.GetComponentInChildren<PetButton>().OnClicked.Set((d) =>
      {
        GoToNextShirt();
        return true;
      });
      shirtButtonBack.GetComponentInChildren<PetButton>().OnClicked.Set((d) =>
      {
        GoToBackShirt();
        return true;
      });
    }
  }
  /// <summary>
  /// The achievement call runs before the unlock request is sent, whatever that request later
  /// returns.
  /// </summary>
  public static void UnlockPet(string pet, System.Action<PlayerData> cb)
  {
    SocialServisesHelper.UnlockAchievement(SocialServisesHelper.achievement_new_pet);
    _.endpoints.UnlockPet(pet, cb);
  }

  /// <summary>
  /// Sends the clicked new-item list, shows a throbber beside the quit button and saves clothes.
  /// The save callback then closes this window and opens the mini game window with the current
  /// player data. When SaveClothes skips its request it passes null, and that null is handed to
  /// UpdatePlayerData as is.
  /// </summary>
  public void CloseMe()
  {
    this.UpdateNewList();
    var trobber = _.windowManager.CreateThrobber(Vector3.one);
    trobber.transform.SetParent(this.quitButton.transform);
    trobber.transform.localPosition = new Vector3(-30, -230, 0);
    this.SaveClothes((PlayerData playerData) =>
    {
      _.UpdatePlayerData(playerData);
      // A tutorial still waiting at ItemBought advances to ShopClosed, and its blende window
      // closes.
      if(!_.player.TutorialFinished && _.tutorialStep == MiniGameTutorial.TutorialEnum.ItemBought)
      {
        var blendeWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.blende);
        _.windowManager.CloseWindow(blendeWindow);
        _.ChangeStep(MiniGameTutorial.TutorialEnum.ShopClosed);
      }
      _.windowManager.CloseWindow(this.gameObject);
      _.windowManager.OpenWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().Init(_.player.playerData);
      // Re-enables the touch input that SaveClothes blocked before its request.
      _.EnableTouch();
    });
  }

  /// <summary>
  /// Searches the scroll manager's managed items for one whose data is marked selected; returns
  /// null when none is.
  /// </summary>
  public ItemScrollElement getSelectedElement()
  {
    var item = this.masterScroll.manager.managedItems.Find(thing =>
    {
      return ((ItemScrollData)thing.currentData).selected;
    });

    if (item == null) return null;
    return item.GetComponentInChildren<ItemScrollElement>();
  }

  /// <summary>
  /// Nothing is sent in contest mode or for a pet never owned; onFinish then runs at once with
  /// null. Otherwise touch is blocked and the server's PlayerData goes to onFinish, which leaves
  /// re-enabling touch to the caller.
  /// </summary>
  void SaveClothes(Action<PlayerData> onFinish)
  {
    if (currentState == ClosetType.ClosetBeforeBc ||
        !_.player.playerData.getAllPetsEver().ContainsKey(currentPetName))
    {
      if (onFinish != null) onFinish(null);
      return;
    }
    _.BlockTouch();
    _.endpoints.SaveClothes(currentPetName, clothesModel, cb =>
     {
       if (onFinish != null) onFinish(cb);
     });
  }

  /// <summary>
  /// Example: with new items {3, 7, 9} and 7 clicked, the list becomes {3, 9} and that list is sent
  /// to the server.
  /// </summary>
  void UpdateNewList()
  {
    _.player.playerData.newSharedItems.RemoveAll(str => this.itemsClicked.Contains(str));
    _.endpoints.UpdateNewShareItems(_.player.playerData.newSharedItems.ToArray());
  }

  /// <summary>
  /// Takes over the pet view from another menu instead of building a new one. Its first child moves
  /// under this container, keeping world position, and the pet, island and base references are
  /// copied. The pet name is read from the PetInfo on the pet's first child. The pet is not dressed
  /// again, so it keeps the clothes it already shows.
  /// </summary>
  public void PreparePetFromOtherMenu(GameObject pet)
  {
    var petTransform = pet.transform.GetChild(0).transform;
    petTransform.SetParent(this.petAndIslandContainer.transform, true);
    this.petAndIslandContainer.pet = pet.GetComponent<PetAndIslandContainer>().pet;
    this.petAndIslandContainer.island = pet.GetComponent<PetAndIslandContainer>().island;
    this.petAndIslandContainer.islandBase = pet.GetComponent<PetAndIslandContainer>().islandBase;
    currentPetInstance = petAndIslandContainer.pet.transform.GetChild(0).gameObject;
    currentPetName = currentPetInstance.GetComponent<PetInfo>().petName;
  }

  /// <summary>
  /// The name is set first so the balloons, send button and glamour counter reflect the new pet. A
  /// forced call rebuilds the model at once, otherwise one frame later. The filler name "doge" used
  /// by InitWithItems is ignored.
  /// </summary>
  public void SetPetAndIsland(string petName, bool forced)
  {
    if (petName.Equals("doge")) return;
    currentPetName = petName;
    this.SetBallons();
    this.SetSendButtonActions();
    this.SetGlamourValue();
    if (forced) setPetReal(petName);
    else StartCoroutine("setPetRealInumerator", petName);
  }

  IEnumerator setPetRealInumerator(string petName)
  {
    yield return null;
    setPetReal(petName);
  }

  /// <summary>
  /// Replaces the pet under the container and dresses it from clothesModel in order: clothes,
  /// island, gadget, then the skin from getSkinId. SetPetMaterial runs last and hides pets the
  /// player has not owned.
  /// </summary>
  void setPetReal(string petName)
  {
    petAndIslandContainer.DestroyPet();
    var prefab = _.pets.getPrefab(petName);
    this.currentPetInstance = Instantiate(prefab);
    this.currentPetInstance.transform.SetParent(petAndIslandContainer.pet.transform, false);
    // MakePetHappy and AnimatePet animate _.petInstance, so it has to follow the current pet.
    _.petInstance = this.currentPetInstance;
    var info = currentPetInstance.GetComponent<PetInfo>();
    info.SetClothes(clothesModel);
    info.SetIsland(this.petAndIslandContainer.island, this.petAndIslandContainer.islandBase, this.clothesModel.island, true);
    info.SetThingy(clothesModel.thingy);
    info.SetSkin(getSkinId(petName));
    SetPetMaterial(info);
  }

  private void SetTimeBallon()
  {

    // Does nothing until GetPetsInBC has answered.
    if (petsInBc == null) return;

    // In the shop, a pet away at a contest shows its time left in hours. If the balloon's instance
    // is not built yet, the balloon is shown without new text.
    if (currentState == ClosetType.ClosetShop && petsInBc.GetPetsNames().Contains(currentPetName))
    {
      ballonWithPetReturnTime.gameObject.SetActive(true);
      var contestant = petsInBc.pets.Find(cont => cont.pet.Equals(currentPetName));
      var timeleft = contestant.timeLeft;
      if (ballonWithPetReturnTime.Instance != null) ballonWithPetReturnTime.Instance.GetComponent<SimpleBallon>().SetText(Utilities.hours(timeleft));
    }
    else ballonWithPetReturnTime.gameObject.SetActive(false);
  }


  /// <summary>
  /// The unlock balloon appears only in the shop's Pet category, when the active pet is maxed out
  /// and the selected pet is the next one in content order. Its button unlocks through the selected
  /// scroll element, makes that pet active with fresh upgrades, and returns to the shop bottom on
  /// Heads.
  /// </summary>
  private void SetUnlockMeBalloon()
  {
    var isInShopAndInCorrectCategory = currentState == ClosetType.ClosetShop && this.currentCategory == ClosetCategories.Pet;
    var canUnlockNextPet = _.player.isCurrentPetMaxedOut() && _.gameModel.content.getNextPetID(_.player.Pet) == this.currentPetName;
    if (isInShopAndInCorrectCategory && canUnlockNextPet)
    {
      this.ballonWithUnlock.gameObject.SetActive(true);
      // The injected instance is built here if missing, so its text can be set right away.
      if (ballonWithUnlock.Instance == null) ballonWithUnlock.Revalidate();
      ballonWithUnlock.GetInstanceComponent<SimpleBallon>().SetTextAndButton(_.lockit.Get("unlock_me_bubble", _.language), _.lockit.Get("closet_pet_unlock", _.language), () =>
      {
        var selectedScrollElement = this.getSelectedElement();
        if (selectedScrollElement != null)
        {
          selectedScrollElement.OnPetUnlock();
          _.player.playerData.pet = _.gameModel.content.getNextPetID(_.player.Pet);
          _.player.playerData.upgrades = new UpgradesModel();
          this.shopBottom.GetComponent<ShopBottomCloset>().chooser.OnUnlock(_.player.Pet);
          this.ballonWithUnlock.gameObject.SetActive(false);
          this.SwitchBottoms(true);
          this.shopBottom.GetComponent<ShopBottomCloset>().chooser.ChangeCategory(ClosetCategories.Heads);
        }
      });
    }
    else ballonWithUnlock.gameObject.SetActive(false);
  }

  public void SetBallons()
  {
    this.SetTimeBallon();
    this.SetUnlockMeBalloon();
  }

  /// <summary>
  /// Outside contest mode, a pet never owned is drawn fully black (value 1) and placed behind the
  /// curtain. Owned pets, and every pet in contest mode, are drawn normally and the curtain is
  /// hidden.
  /// </summary>
  private void SetPetMaterial(PetInfo petInfo)
  {
    if (!_.player.playerData.getAllPetsEver().ContainsKey(petInfo.petName) && this.currentState != ClosetType.ClosetBeforeBc)
    {
      petInfo.GetComponent<PetMaterialsContainer>().SetMaterialBlackValue(0, 1f);
      this.CreateAndSetCurtain(petInfo.petName);
    }
    else
    {
      petInfo.GetComponent<PetMaterialsContainer>().SetMaterialBlackValue(0, 0f);
      this.DeactivateCurtain();
    }
  }

  /// <summary>
  /// Shop entry point: the active pet is rebuilt with force, and its island comes from that pet's
  /// saved clothes unless a pet is passed in from another menu. The starting category is
  /// highlighted, and the Skins button is disabled.
  /// </summary>
  public void InitWithShop(GameObject petWithIsland, ClosetCategories category = ClosetCategories.Heads)
  {
    this.currentPetName = _.player.Pet;
    gui.SetActive(true);
    if (petWithIsland != null) PreparePetFromOtherMenu(petWithIsland);
    else
    {

      this.SetPet(this.currentPetName, true);
      this.SetIsland(this.clothesModel.island, true);
    }
    // The state is assigned only after the pet is set, so SetPet still sees the earlier mode
    // (ClosetShop by default); ChangeState sets the state beforehand.
    currentState = ClosetType.ClosetShop;


    this.InitButtons();
    this.InitWithItems(GetItemsOfCategory(category));
    this.SetBottomsAndHeaders();
    shopHeader.GetComponentInChildren<SCBarContainer>().FillWithData();
    shopBottom.GetComponent<ShopBottomCloset>().Init(this);
    this.currentBotttom = "shop";
    this.categoryHolder.DeactivateButton(ClosetCategories.Skins);
    changeAlfaOfCategoryButtons(category);
    this.SetBallons();
  }

  /// <summary>
  /// The state is set before the pet here, so SetPet takes the non-contest path. The big button
  /// opens contest selection, and Heads is listed first.
  /// </summary>
  public void InitWithMyPets(GameObject petWithIsland)
  {
    gui.SetActive(true);
    currentState = ClosetType.ClosetMyPets;
    if (petWithIsland != null) PreparePetFromOtherMenu(petWithIsland);
    else
    {
      SetPet(_.player.Pet, true);
      SetIsland(this.clothesModel.island, true);
    }
    this.InitButtons();
    this.bigBottomRightButton.OnClicked.Set(d =>
    {
      this.OpenBCSelection();
      return true;
    });
    this.InitWithItems(GetItemsOfCategory(ClosetCategories.Heads));
    this.SetBottomsAndHeaders();
    this.SetGlamourValue();
    this.SetSendButtonActions();
    this.categoryHolder.DeactivateButton(ClosetCategories.Skins);
  }

  /// <summary>
  /// Contest entry point. Any old curtain is destroyed, and the requested pet is replaced if it is
  /// unavailable. The contest stage is built, then the pet, buttons, header and Heads items.
  /// Clearing the name lets InitPet not skip the chosen pet as unchanged, and the Island and Skins
  /// buttons are disabled.
  /// </summary>
  public void InitClosetBC(int id, int modelId, string currentPet)
  {
    this.DestroyCurtain();
    this.currentBCModelId = modelId;
    this.currentBCId = id;
    currentPet = DecideCurrentPet(currentPet);
    gui.SetActive(true);
    this.currentPetName = string.Empty;
    if(this.petAndIslandContainer != null) this.petAndIslandContainer.DestroyIslandThings();
    currentState = ClosetType.ClosetBeforeBc;
    // The stage must exist before realInitPet runs a frame later, because that coroutine places
    // the pet on stateHolder's anchor.
    this.InitBackground(modelId);
    this.InitPet(currentPet);
    this.InitButtons();
    this.SetBottomsAndHeaders();
    this.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().Init(modelId);
    this.InitWithItems(GetItemsOfCategory(ClosetCategories.Heads));
    // The card starts on the equipped head; SetUpCard hides the card when that value is negative.
    this.SetUpCard(clothesModel.head);
    bigBottomRightButton.OnClicked.Set(d =>
    {
      this.SendForBeautyContest();
      return true;
    });
    this.categoryHolder.DeactivateButton(ClosetCategories.Skins);
    this.categoryHolder.DeactivateButton(ClosetCategories.Island);
    // At the ChooseContest tutorial step, the tutorial advances, points at the send button and
    // disables the quit, arrow and title colliders. They are enabled again once the tutorial
    // contest is joined.
    if (_.bcTutorialStep == SendPetTutorial.BcTutorial.ChooseContest)
    {
      _.ChangeBcStep(SendPetTutorial.BcTutorial.ShowSendButton);
      this.GetComponent<TutorialGui>().ShowHandTopRight(this.bigBottomRightButton.gameObject);
      EnableButtons(false);
    }
    this.SetBallons();
  }

  /// <summary>
  /// Only collider flags change, so these buttons stay visible while they cannot be pressed.
  /// </summary>
  private void EnableButtons(bool value)
  {
    this.quitButton.GetComponent<AnchoredWidget>().isColliderEnabled = value;
    var container = this.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>();
    container.arrow.GetComponent<AnchoredWidget>().isColliderEnabled = value;
    container.bcTitle.GetComponent<AnchoredWidget>().isColliderEnabled = value;
  }

  /// <summary>
  /// Keeps the requested pet when the contest list is not loaded yet, or when the pet is owned and
  /// not competing. Otherwise it returns the first owned pet, in the owned collection's order, that
  /// is neither the requested one nor competing. Example: "a" is requested but competing, owned
  /// pets are {a, b, c} and b is competing, so c is returned.
  /// </summary>
  private string DecideCurrentPet(string currentPet)
  {
    if (this.petsInBc != null)
    {
      var ownedPets = _.player.playerData.getAllPetsEver();
      if (this.petsInBc.pets.Find(contestant => contestant.pet == currentPet) != null || !ownedPets.ContainsKey(currentPet))
      {
        List<string> candidates = new List<string>();

        var inBc = this.petsInBc.GetPetsNames();
        foreach (KeyValuePair<string, PlayerData.PetChooserData> kvp in ownedPets)
        {
          if (!currentPet.Equals(kvp.Key) && !inBc.Contains(kvp.Key)) candidates.Add(kvp.Key);
        }

        if (candidates.Count > 0) return candidates[0];
        else
        {
          // With no free pet, a popup shows the lowest time left and its button returns to the
          // mini game; "cat" is returned meanwhile.
          _.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>().Init(_.lockit.Get("no_pets_for_bc", _.language, Utilities.hours(this.petsInBc.GetLowestTime())),
            () =>
            {
              _.windowManager.CloseAllWindows();
              _.windowManager.OpenWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().Init(_.player.playerData);
            });
          return "cat";
        }
      }
    }
    return currentPet;
  }

  /// <summary>
  /// Hides every header and bottom and the card area; SetBottomsAndHeaders then shows the set for
  /// the current mode.
  /// </summary>
  private void DeactivateAll()
  {
    if (this.beforeBCHeader != null) this.beforeBCHeader.SetActive(false);
    if (this.shopHeader != null) this.shopHeader.SetActive(false);
    if (this.myPetsHeader != null) this.myPetsHeader.SetActive(false);
    if (this.beforeBCBottom != null) this.beforeBCBottom.SetActive(false);
    if (this.shopBottom != null) this.shopBottom.SetActive(false);
    this.cardContainerInjector.transform.parent.gameObject.SetActive(false);
  }

  private void SetBottomsAndHeaders()
  {
    DeactivateAll();
    switch (currentState)
    {
      // In the shop both bottoms are active, but only shopBottom gets showNow here; SwitchBottoms
      // later slides between them.
      case ClosetType.ClosetShop:
        if (this.shopHeader != null) this.shopHeader.SetActive(true);
        if (this.shopBottom != null) this.shopBottom.SetActive(true);
        if (this.beforeBCBottom != null) this.beforeBCBottom.SetActive(true);
        this.shopBottom.GetComponent<Animator>().SetTrigger("showNow");
        break;
      case ClosetType.ClosetBeforeBc:
        if (this.beforeBCHeader != null) this.beforeBCHeader.SetActive(true);
        if (this.beforeBCBottom != null) this.beforeBCBottom.SetActive(true);
        this.beforeBCBottom.GetComponent<Animator>().SetTrigger("showNow");
        break;
      case ClosetType.ClosetMyPets:
        if (this.myPetsHeader != null) this.myPetsHeader.SetActive(true);
        if (this.beforeBCBottom != null) this.beforeBCBottom.SetActive(true);
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// A stage built before Start is unparented while stateHolder.setOnThis runs, then reattached to
  /// this object keeping its world position.
  /// </summary>
  public void Start()
  {
    if (background != null)
    {
      background.transform.parent = null;
      stateHolder.setOnThis();
      background.transform.SetParent(transform, true);
    }
  }

  /// <summary>
  /// Skips a pet that is already current. Otherwise the name, glamour counter and send button
  /// update now, and realInitPet builds the model a frame later.
  /// </summary>
  public void InitPet(string pet)
  {
    if (pet.Equals(this.currentPetName)) return;
    this.currentPetName = pet;
    this.SetGlamourValue();
    this.SetSendButtonActions();
    StartCoroutine("realInitPet", pet);
  }

  /// <summary>
  /// The prefab's own scale is recorded before SetPetOnPlatform reparents the pet, so it can be
  /// restored under the anchor.
  /// </summary>
  IEnumerator realInitPet(string pet)
  {
    yield return null;
    var petPrefab = _.pets.getPrefab(pet);
    DestroyPet();
    this.currentPetInstance = Instantiate(petPrefab);
    this.currentPetPrefabScale = this.currentPetInstance.transform.localScale;
    _.petInstance = currentPetInstance;
    this.SetPetOnPlatform();
    this.SetClothes();
  }

  /// <summary>
  /// In contest mode the bottom switches to contest use, and the big button sends the pet. In the
  /// shop and my-pets modes, SetForShop receives false in both category cases.
  /// </summary>
  private void SetSendButtonActions()
  {
    if (currentState == ClosetType.ClosetBeforeBc)
    {
      this.beforeBCBottom.GetComponent<BefeoreBCBottom>().SetForBC(true);
      bigBottomRightButton.OnClicked.Set(d =>
      {
        this.SendForBeautyContest();
        return true;
      });
    }
    else if (currentState == ClosetType.ClosetMyPets || currentState == ClosetType.ClosetShop)
    {
      if (currentCategory == ClosetCategories.Pet)
      {
        this.beforeBCBottom.GetComponent<BefeoreBCBottom>().SetForShop(currentState == ClosetType.ClosetBeforeBc);
      }
      else
      {
        this.beforeBCBottom.GetComponent<BefeoreBCBottom>().SetForShop(currentState == ClosetType.ClosetBeforeBc);
      }
    }
  }

  /// <summary>
  /// Shows the total from CalculateGlamourValue for the current pet's clothes.
  /// </summary>
  public void SetGlamourValue()
  {
    if (this.clothesModel != null)
    {
      this.glamourPointsCounter.text = clothesModel.CalculateGlamourValue(_.player, this.getCurrentPetName()).ToString();
    }
  }

  /// <summary>
  /// The counter updates immediately, while ActualClothesSetting dresses the pet one frame later.
  /// </summary>
  void SetClothes()
  {
    this.SetGlamourValue();
    StartCoroutine("ActualClothesSetting");
  }

  IEnumerator ActualClothesSetting()
  {
    yield return null;
    // The skin here comes straight from clothesModel.skin, not from getSkinId. In contest mode the
    // gadget is attached to the stage's gadget anchor.
    currentPetInstance.GetComponent<PetInfo>().SetClothes(clothesModel);
    if (currentState == ClosetType.ClosetBeforeBc)
    {
      currentPetInstance.GetComponent<PetInfo>().SetThingy(clothesModel.thingy, stateHolder.gadgetAnchor);
    }
    else
    {
      currentPetInstance.GetComponent<PetInfo>().SetThingy(clothesModel.thingy);
    }
    currentPetInstance.GetComponent<PetInfo>().SetSkin(clothesModel.skin);

  }

  public void Select(ItemScrollData dataToSelect)
  {
    // Negative ids, used by the scroll's filler entries, cannot be selected.
    if (dataToSelect.shareItemId < 0) return;
    foreach (KeyValuePair<int, DynamicScrollData> kvp in masterScroll.manager.indexToData)
    {
      ((ItemScrollData)kvp.Value).selected = ((ItemScrollData)kvp.Value).equals(dataToSelect);
    }
    masterScroll.RevalidateVisbleElements();
    // Pets with saved clothes show a card for their skin, other pets a clear card, and items show
    // their own card. OnSelect then slides the card bottom in while in the shop.
    if (dataToSelect.category == ClosetCategories.Pet)
    {
      if (_.player.playerData.clothes.ContainsKey(dataToSelect.petName))
      {
        this.SetUpCard(this.getSkinId(dataToSelect.petName));

      }
      else if (cardContainer != null)
      {
        cardContainer.SetClearCard(this.getCurrentPetName());
      }
    }
    else
    {
      SetUpCard(dataToSelect.shareItemId);
    }

    OnSelect();
  }

  public void OnSelect()
  {
    if (this.currentState != ClosetType.ClosetShop) return;
    this.SwitchBottoms(false);
    this.SetSendButtonActions();
  }

  /// <summary>
  /// Shows the shop bottom and hides the card bottom instantly, without the slides SwitchBottoms
  /// uses.
  /// </summary>
  public void SetBottomsInitial()
  {
    shopBottom.SetActive(true);
    beforeBCBottom.SetActive(true);
    this.shopBottom.GetComponent<Animator>().SetTrigger("showNow");
    this.beforeBCBottom.GetComponent<Animator>().SetTrigger("hideNow");
  }

  /// <summary>
  /// true slides the shop bottom in from the right and the card bottom out to the left; false does
  /// the reverse. Animations fire only when the bottom changes or forceAnimation is set. Example:
  /// going from shop to card fires "hide" and "show", while card to card fires nothing.
  /// </summary>
  public void SwitchBottoms(bool switchForShop, bool forceAnimation = false)
  {
    var newBottom = switchForShop ? "shop" : "card";
    shopBottom.SetActive(true);
    beforeBCBottom.SetActive(true);
    if (this.currentBotttom != newBottom || forceAnimation)
    {
      this.shopBottom.GetComponent<Animator>().SetTrigger(switchForShop ? "showFromRight" : "hide");
      this.beforeBCBottom.GetComponent<Animator>().SetTrigger(!switchForShop ? "show" : "hideLeft");
    }
    this.currentBotttom = newBottom;
  }

  public void DeselectAllItems()
  {
    foreach (KeyValuePair<int, DynamicScrollData> kvp in masterScroll.manager.indexToData)
    {
      ((ItemScrollData)kvp.Value).selected = false;
    }

    this.masterScroll.RevalidateVisbleElements();
  }

  /// <summary>
  /// In contest mode only, the header's requirement list is refreshed from the current clothes'
  /// stats.
  /// </summary>
  private void CalculateBadges()
  {
    if (this.currentState != ClosetType.ClosetBeforeBc) return;
    var bcHeader = beforeBCHeader.GetComponent<BeforeBCHeaderContainer>();
    var clothesStats = this.clothesModel.getClothesStats();
    bcHeader.updateReqList(clothesStats);
  }

  public void InvokeOnItemSelection(int value)
  {
    if (this.onItemSelection != null) this.onItemSelection(this, new ItemSelected(this.currentCategory, value));
  }

  /// <summary>
  /// Every call refreshes the category notifications, and a negative value hides the card.
  /// Otherwise the card shows the item's level, owned cards and the cards needed for the next level
  /// at its rarity; a level-2 item shows the count for level 3. The container is fetched once,
  /// building the injector instance first if needed. Level-up effects show when the item can level
  /// up, and the contest badges are recomputed.
  /// </summary>
  public void SetUpCard(int value)
  {
    this.categoryHolder.SetCategoriesNotficationsActive();
    if (value < 0)
    {
      this.cardFrame.SetActive(false);
      return;
    }
    this.cardFrame.SetActive(true);
    this.currentCardId = value;
    var level = _.player.getLevelOfItem(value);
    var ownedCards = _.player.getNumberOfAvaibleSharedItems(value).ownedCards;
    var rarity = SharedItemsCollection.Instance.getitemRarity(value);
    var cardNeeded = _.gameModel.itemlevel.getCardsNeeded(rarity: rarity, level: level + 1);
    if (this.cardContainer == null)
    {
      if (cardContainerInjector.GetComponent<Injector>().Instance == null)
      {
        cardContainerInjector.GetComponent<Injector>().Revalidate();
      }
      cardContainer = this.cardContainerInjector.GetComponentInChildren<CardContentContainer>();
    }
    if (cardContainer != null)
    {
      cardContainer.setUpCard(CardContentContainer.State.Closet, value, rarity, ownedCards, cardNeeded, level, this.currentCategory, this.getCurrentPetName());
      cardContainer.EnableLevelUpEffects(_.player.canItemBeLevelUp(value));
    }

    this.CalculateBadges();
  }

  public void SetPet(string petName, bool force = false)
  {
    // An unchanged pet is skipped unless force is set.
    if (this.currentPetName == petName && !force) return;
    if (this.currentState == ClosetType.ClosetBeforeBc)
    {
      Debug.LogError(petName + " " + _.player.playerData.clothes[petName].skin);
      // The cached contest model becomes the pet's saved entry itself, so setting its skin on the
      // next line writes into the player's saved clothes.
      this._bcClothesModel = _.player.playerData.clothes[petName];
      this.clothesModel.skin = getSkinId(petName);
      this.InitPet(petName);
    }
    else
    {
      this.SetPetAndIsland(petName, force);
    }
  }

  /// <summary>
  /// Starts from the animal's basic skin and prefers the saved skin. It falls back to the basic
  /// skin when the saved id is 0 or the skin belongs to another pet. Example: a pet "dog" saved
  /// with a skin whose petRequired is "cat" gets its basic skin.
  /// </summary>
  private int getSkinId(string petName)
  {
    var skinId = _.gameModel.content.getAnimal(petName).basic_skin_id;
    if (_.player.playerData.clothes.ContainsKey(petName))
    {
      skinId = _.player.playerData.clothes[petName].skin;
    }
    var item = SharedItemsCollection.Instance.getItemByUniqueID(skinId);
    if (skinId == 0 || item.petRequired != petName)
    {
      skinId = _.gameModel.content.getAnimal(petName).basic_skin_id;
    }
    return skinId;
  }

  public void SetHead(int value)
  {
    // Each slot setter ignores an unchanged value, a negative value or a pet never owned, then
    // dresses the pet again through SetClothes.
    if (clothesModel.head == value || value < 0 || !checkIfCanSetClothes()) return;
    clothesModel.head = value;
    this.SetClothes();
  }

  private bool checkIfCanSetClothes()
  {
    return _.player.playerData.getAllPetsEver().ContainsKey(this.currentPetName);
  }

  public void SetIsland(int value, bool force = false)
  {

    // This reads as ((same value or contest mode) and not forced) or negative or not owned, so
    // force overrides only the first two. Example: island 3 set to 3 returns without force and
    // proceeds with it. The island is applied immediately, and the card area is shown.
    if ((clothesModel.island == value || this.currentState == ClosetType.ClosetBeforeBc) && !force || value < 0 || !checkIfCanSetClothes()) return;
    clothesModel.island = value;
    this.currentPetInstance.GetComponent<PetInfo>().SetIsland(this.petAndIslandContainer.island, this.petAndIslandContainer.islandBase, clothesModel.island, true);
    this.cardContainerInjector.transform.parent.gameObject.SetActive(true);
  }

  public void SetBody(int value)
  {
    if (clothesModel.body == value || value < 0 || !checkIfCanSetClothes()) return;
    clothesModel.body = value;
    this.SetClothes();
    var item = SharedItemsCollection.Instance.getItemByUniqueID(value);
    // The body item's name also fills the shirt label used by the shirt browse buttons.
    if (item != null) shirtName.text = item.name;
  }

  public void SetLegs(int value)
  {
    if (clothesModel.legs == value || value < 0 || !checkIfCanSetClothes()) return;
    clothesModel.legs = value;
    this.SetClothes();
  }

  public void SetThingy(int value)
  {
    if (clothesModel.thingy == value || value < 0 || !checkIfCanSetClothes()) return;
    clothesModel.thingy = value;
    this.SetClothes();
  }

  /// <summary>
  /// Needs both a pet and stateHolder. Assigning parent keeps the world scale, so the recorded
  /// prefab scale is restored, and the pet is then centred on the anchor with its gadget on the
  /// stage anchor.
  /// </summary>
  private void SetPetOnPlatform()
  {
    if (currentPetInstance == null || stateHolder == null) return;
    currentPetInstance.transform.parent = stateHolder.petAnchor;
    if (currentPetInstance.transform.parent != null) currentPetInstance.transform.localScale = currentPetPrefabScale;
    currentPetInstance.transform.localPosition = Vector3.zero;
    currentPetInstance.GetComponent<PetInfo>().SetIslandBase(stateHolder.petAnchor.gameObject);
    currentPetInstance.GetComponent<PetInfo>().SetThingy(clothesModel.thingy, stateHolder.gadgetAnchor);
  }

  private void InitButtons()
  {
    for (var i = 0; i < categoryHolder.categoryButtons.Length; i++)
    {
      // The loop variable is copied so each handler keeps its own category rather than the final
      // value of i.
      var index = i;
      categoryHolder.categoryButtons[i].GetEventHandlers().onClicked.Set(ti =>
      {
        _.audioManager.playAudio("Button_regular");
        if (this.onCategoryChange != null) this.onCategoryChange(this, new CategoryName((ClosetCategories)index));

        this.SelectCategory((ClosetCategories)index);

        return true;
      });
    }
  }
  /// <summary>
  /// The list is refilled first, since GetItemsOfCategory sets currentCategory. The Pet category
  /// shows a skin card or a clear card, and other categories show a card only when an item is
  /// equipped.
  /// </summary>
  public void SelectCategory(ClosetCategories category)
  {
    this.changeAlfaOfCategoryButtons(category);
    this.InitWithItems(this.GetItemsOfCategory(category));
    // Id 0 means nothing is equipped, so no card is shown.
    var equippedItemId = clothesModel.GetValue(categoryToUpgrade(category));
    if (category == ClosetCategories.Pet)
    {
      if (_.player.playerData.clothes.ContainsKey(this.getCurrentPetName()))
      {
        this.SetUpCard(getSkinId(this.getCurrentPetName()));

      }
      else if (cardContainer != null)
      {
        cardContainer.SetClearCard(this.getCurrentPetName());
      }
    }
    else if (equippedItemId > 0 || category == ClosetCategories.Pet)
    {
      this.SetUpCard(equippedItemId);
    }
    this.SetSendButtonActions();
  }

  /// <summary>
  /// Loads the contest theme prefab from the asset bundle, or from Resources under Models/BC, and
  /// makes it the stage. The pet is moved onto its anchor, and the item list is rebuilt with the
  /// filter cleared.
  /// </summary>
  private void InitBackground(int modelId)
  {
    var contestModel = _.gameModel.beautycontest.GetContestByModelId(modelId);
    var bcPrefab = _.assetBundle.LoadAsset<GameObject>(contestModel.theme, false);
    if (bcPrefab == null) bcPrefab = Resources.Load<GameObject>("Models/BC/" + contestModel.theme);
    background = Instantiate(bcPrefab);
    var holder = background.GetComponent<ChangeBcStage>();
    if (holder != null) holder.setOnThis();
    else Debug.LogError("is null");
    stateHolder = holder;
    background.transform.SetParent(gameObject.transform, true);
    this.SetPetOnPlatform();
    this.ChangeFilters(true, string.Empty);
  }

  /// <summary>
  /// The pet is moved back under the closet first, so destroying the stage does not destroy the pet
  /// parented to its anchor.
  /// </summary>
  private void DestroyBackground()
  {
    this.currentPetInstance.transform.SetParent(transform, true);
    Destroy(background);
  }

  private void DestroyPet()
  {
    if (currentPetInstance != null) Destroy(this.currentPetInstance);
    if (this.petAndIslandContainer != null) this.petAndIslandContainer.DestroyAll();
  }

  /// <summary>
  /// Moves to another contest's stage while keeping the same pet: the old background goes, the new
  /// one is built, the header reloads and the pet is placed again.
  /// </summary>
  public void GoTo(int id, int modelId)
  {
    this.currentBCModelId = modelId;
    this.currentBCId = id;
    BeautyContestModel.Contest contest = _.gameModel.beautycontest.GetContestByModelId(modelId);
    this.DestroyBackground();

    this.InitBackground(contest.modelId);
    this.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().Init(modelId);
    this.SetPetOnPlatform();
  }

  /// <summary>
  /// Fills the list in place to at least one screen width. With n = ceil(width / 315), max(n -
  /// count - 1, 0) + 1 filler entries with id -2 go in front, and one with id -1 at the end.
  /// Example: width 1000 gives n = 4, so 1 item gets 3 fillers in front plus 1 at the end, 5 in
  /// all. Because 5 exceeds 4, the scroll manager is given an offset of 315 × (5 − 4) = 315.
  /// </summary>
  private void InitWithItems(List<ItemScrollData> data)
  {
    float scrollElementWidth = 315f;
    var widthOfTable = this.masterScroll.GetComponent<AnchoredWidget>().Width;
    var numberOfItemsInsideScroll = Mathf.CeilToInt(widthOfTable / scrollElementWidth);
    var lastInScroll = data.Count > 0 ? data[data.Count - 1] : null;
    var howManyAdd = numberOfItemsInsideScroll - data.Count - 1 > 0 ? numberOfItemsInsideScroll - data.Count - 1 : 0;
    for (int i = howManyAdd; i >= 0; i--)
    {
      data.Insert(0, new ItemScrollData(ClosetCategories.Pet, -2, "doge", false));
    }
    if (lastInScroll == null)
    {
      lastInScroll = data[0];
    }
    data.Add(new ItemScrollData(ClosetCategories.Pet, -1, "doge", false));
    this.masterScroll.Init(data.ToArray(), scrollElementWidth);
    if (data.Count > numberOfItemsInsideScroll)
      this.masterScroll.manager.InformManagedItems(new Vector3(scrollElementWidth * (data.Count - numberOfItemsInsideScroll), 0, 0), true);
    this.masterScroll.manager.recalculateScale();
  }

  /// <summary>
  /// Side effect: sets currentCategory, which card, send-button and event code read later. Skins
  /// yields no items, so only fillers show.
  /// </summary>
  private List<ItemScrollData> GetItemsOfCategory(ClosetCategories category)
  {
    currentCategory = category;
    if (category == ClosetCategories.Pet) return preparePetData();
    if (category == ClosetCategories.Skins) return new List<ItemScrollData>();
    return prepareShareItemCategory(category);
  }

  /// <summary>
  /// In contest mode only owned pets not competing are listed, and petsInBc must be loaded; other
  /// modes list every pet with its owned flag. The current pet is marked selected, and the list is
  /// reversed, so the collection's last pet comes first.
  /// </summary>
  private List<ItemScrollData> preparePetData()
  {
    var toReturn = new List<ItemScrollData>();
    var pets = _.player.playerData.getAllPetsEver();
    foreach (var petsName in PetsCollection.GetPetsNames())
    {
      if (this.currentState == ClosetType.ClosetBeforeBc && (
        this.petsInBc.pets.Find(contestant => contestant.pet == petsName) != null || !pets.ContainsKey(petsName)))
      {
        continue;
      }
      toReturn.Add(new ItemScrollData(ClosetCategories.Pet, 0, petsName, pets.ContainsKey(petsName)));
      toReturn[toReturn.Count - 1].selected = this.currentPetName.Equals(petsName);
    }


    toReturn.Reverse();
    return toReturn;
  }

  /// <summary>
  /// Selecting stores the name and tells the contest header; deselecting clears the filter. The
  /// current category is rebuilt either way.
  /// </summary>
  public void ChangeFilters(bool selected, string name)
  {
    if (!selected) this.nameFilter = string.Empty;
    else
    {
      this.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().onReqSelected(name);
      this.nameFilter = name;
    }
    this.InitWithItems(GetItemsOfCategory(this.currentCategory));
  }

  /// <summary>
  /// Lists only items the player has. A non-empty filter keeps items whose rarity equals it or that
  /// carry a badge with that name; with filter "rare", a rare item and any item badged "rare"
  /// remain. The equipped item is marked selected, and items are sorted by ascending timestamp.
  /// </summary>
  private List<ItemScrollData> prepareShareItemCategory(ClosetCategories category)
  {
    var upgrade = Closet.categoryToUpgrade(category);
    if (upgrade == UpgradeShop.PetUpgrades.None) return new List<ItemScrollData>();

    var toReturn = new List<ItemScrollData>();
    var items = SharedItemsCollection.Instance.getAllItemsByCategoryThatPLayerHave(upgrade, _.player.playerData);
    foreach (var item in items)
    {
      if (!string.IsNullOrEmpty(this.nameFilter))
      {
        var rarityCondition = item.rarity.Equals(this.nameFilter);
        var badgeCondition = false;
        if (item.badges != null) badgeCondition = item.badges.Find(x => x.name.Equals(this.nameFilter)) != null;
        if (!(rarityCondition || badgeCondition)) continue;
      }

      toReturn.Add(new ItemScrollData(category, item.uniqueID, string.Empty, true));
      toReturn[toReturn.Count - 1].selected = clothesModel.GetValue(upgrade) == item.uniqueID;
    }

    toReturn.Sort((a, b) => _.player.getItemTimestamp(a.shareItemId) - _.player.getItemTimestamp(b.shareItemId));
    return toReturn;
  }

  /// <summary>
  /// Carries the category chosen with onCategoryChange.
  /// </summary>
  public class CategoryName : EventArgs
  {
    public CategoryName(ClosetCategories category)
    {
      this.category = category;
    }

    public ClosetCategories category { get; set; }
  }

  /// <summary>
  /// Carries the category and item id sent with onItemSelection.
  /// </summary>
  public class ItemSelected : EventArgs
  {
    public ItemSelected(ClosetCategories category, int shareItemId)
    {
      this.category = category;
      this.shareItemId = shareItemId;
    }

    public ClosetCategories category { get; set; }

    public int shareItemId { get; set; }
  }

  /// <summary>
  /// Pet and Skins both map to Skin, so converting Pet there and back with upgradeToCategory gives
  /// Skins.
  /// </summary>
  public static UpgradeShop.PetUpgrades categoryToUpgrade(ClosetCategories category)
  {
    switch (category)
    {
      case ClosetCategories.Heads:
        return UpgradeShop.PetUpgrades.Head;
      case ClosetCategories.Clothes:
        return UpgradeShop.PetUpgrades.Body;
      case ClosetCategories.Shoes:
        return UpgradeShop.PetUpgrades.Legs;
      case ClosetCategories.Gadget:
        return UpgradeShop.PetUpgrades.Thingy;
      case ClosetCategories.Island:
        return UpgradeShop.PetUpgrades.Island;
      case ClosetCategories.Pet:
      case ClosetCategories.Skins:
        return UpgradeShop.PetUpgrades.Skin;
      default:
        return UpgradeShop.PetUpgrades.None;
    }
  }

  /// <summary>
  /// None and unknown values both fall back to Heads.
  /// </summary>
  public static ClosetCategories upgradeToCategory(UpgradeShop.PetUpgrades upgrade)
  {
    switch (upgrade)
    {
      case UpgradeShop.PetUpgrades.Head:
        return ClosetCategories.Heads;
      case UpgradeShop.PetUpgrades.Body:
        return ClosetCategories.Clothes;
      case UpgradeShop.PetUpgrades.Legs:
        return ClosetCategories.Shoes;
      case UpgradeShop.PetUpgrades.Thingy:
        return ClosetCategories.Gadget;
      case UpgradeShop.PetUpgrades.Island:
        return ClosetCategories.Island;
      case UpgradeShop.PetUpgrades.None:
        return ClosetCategories.Heads;
      case UpgradeShop.PetUpgrades.Skin:
        return ClosetCategories.Skins;
      default:
        return ClosetCategories.Heads;
    }
  }

  /// <summary>
  /// The selected button is drawn opaque white and the others at half alpha, matched by index
  /// against the enum value.
  /// </summary>
  private void changeAlfaOfCategoryButtons(ClosetCategories selectedCategory)
  {
    for (var i = 0; i < categoryHolder.categoryButtons.Length; i++)
    {
      if ((int)selectedCategory == i)
        categoryHolder.categoryButtons[i].GetComponent<AnchoredWidget>().color = Color.white;
      else
        categoryHolder.categoryButtons[i].GetComponent<AnchoredWidget>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    }
  }

  /// <summary>
  /// Showing the GUI also syncs the shop chooser to the current category.
  /// </summary>
  public void SetGUI(bool active)
  {
    this.gui.SetActive(active);
    if (active)
    {
      this.AfterEnabling();
    }
  }

  private void AfterEnabling()
  {
    this.shopBottom.GetComponent<ShopBottomCloset>().chooser.ChangeCategory(this.getCurrentCategory());
  }

  public string getCurrentPetName()
  {
    return this.currentPetName;
  }

  public ClosetCategories getCurrentCategory()
  {
    return this.currentCategory;
  }

  /// <summary>
  /// The GUI stays hidden while the join window is open. With returnFromSuccess, choosing a contest
  /// shows the GUI and moves the stage there, and closing returns to the shop. Without it, no click
  /// callback is passed, and closing just shows the GUI again.
  /// </summary>
  public void OpenBCSelection(bool returnFromSuccess = false)
  {
    var joinWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.joinBeautyContestWindow).GetComponent<JoinBeautyContestWindow>();
    this.gui.SetActive(false);
    // The joined result adds a Contestant to petsInBc, so the pet is no longer treated as free.
    joinWindow.Init(this.currentPetName, this.clothesModel, res =>
    {
      if (res.joined)
      {
        PetsInBCResponse.Contestant contestant = new PetsInBCResponse.Contestant();
        contestant.contestId = res.contestId;
        contestant.timeLeft = res.secondsLeft;
        contestant.pet = this.currentPetName;
        this.petsInBc.pets.Add(contestant);
      }
    }, this.onBeautyContestClick(returnFromSuccess), () =>
    {
      if (returnFromSuccess)
      {
        this.ChangeState(ClosetType.ClosetShop);
      }
      else this.SetGUI(true);
    });
  }

  private System.Action<int, int> onBeautyContestClick(bool returnFromSuccess)
  {
    if (returnFromSuccess)
    {
      return (id, modelId) =>
      {
        this.SetGUI(true);
        this.GoTo(id, modelId);
      };
    }
    return null;
  }

  /// <summary>
  /// Only the contest-to-shop change is handled. The order is: the pet is removed, then the filter
  /// and cached model are cleared and the stage is destroyed. The state is set before InitWithShop,
  /// so the pet is built on the shop path. Finally the Island button is enabled again and the
  /// bottoms are reset.
  /// </summary>
  public void ChangeState(ClosetType toChange)
  {
    if (toChange == ClosetType.ClosetShop && currentState == ClosetType.ClosetBeforeBc)
    {
      this.DestroyPet();
      this.ClearFilter();
      _bcClothesModel = null;
      this.DestroyBackground();
      currentState = ClosetType.ClosetShop;
      this.InitWithShop(null, category: UpgradeShopValues.Instance.getCategoryWithPossibleUpgrade());
      this.categoryHolder.ActivateButton(ClosetCategories.Island);
      this.SetBottomsInitial();
    }
  }

  private void ClearFilter()
  {
    this.nameFilter = string.Empty;
  }

  public void GoToNextShirt()
  {
    // The shirt list loads on first use and the index wraps: with 5 shirts, index 4 moves to 0.
    if (namesOfShirts == null) namesOfShirts = CheatMenu.getAllPosibleShirts();
    Debug.LogError(indexInShirts);
    indexInShirts = (indexInShirts + 1) % namesOfShirts.Count;
    this.currentPetInstance.GetComponent<PetInfo>().SetShirt(namesOfShirts[indexInShirts]);
  }

  /// <summary>
  /// Shared cursor for both shirt browse buttons.
  /// </summary>
  List<string> namesOfShirts;
  int indexInShirts = 0;
  public void GoToBackShirt()
  {
    if (namesOfShirts == null) namesOfShirts = CheatMenu.getAllPosibleShirts();
    indexInShirts = indexInShirts - 1;
    // Stepping back from index 0 wraps to the last shirt.
    if (indexInShirts < 0) indexInShirts = namesOfShirts.Count - 1;
    Debug.LogError(indexInShirts);
    this.currentPetInstance.GetComponent<PetInfo>().SetShirt(namesOfShirts[indexInShirts]);
  }

  /// <summary>
  /// Pets already competing are ignored. If every contest requirement is met, the pet camera
  /// renders the pet, the image is read into a JPEG and encoded in Base64, and the pet joins a
  /// contest. Otherwise the missing requirements blink in the contest header.
  /// </summary>
  private void SendForBeautyContest()
  {
    var whatIsMissing = _.gameModel.beautycontest.WhichRequiermentsAreNotMeet(currentBCModelId, clothesModel.getClothesStats());
    if (!petsInBc.GetPetsNames().Contains(currentPetName))
    {
      if (whatIsMissing == null || whatIsMissing.Count == 0)
      {
        SocialServisesHelper.UnlockAchievement(SocialServisesHelper.achievement_beginner);
        this.petCamera.GetComponent<PetRender>().Init(rt =>
       {
         // ReadPixels reads from RenderTexture.active, so the render must be made active before
         // reading and reset afterwards.
         RenderTexture.active = rt;
         var width = rt.width;
         var height = rt.height;
         Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
         tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
         var bytes = tex.EncodeToJPG();
         Destroy(tex);
         var image = Convert.ToBase64String(bytes);
         RenderTexture.active = null;
         var contest = _.gameModel.beautycontest.GetContestByModelId(this.currentBCModelId);

         // A contest whose duration is "tutorial" goes through the tutorial endpoint, which is
         // called without saving clothes first.
         if (contest.duration == "tutorial")
         {
           _.endpoints.JoinTutorialContest(this.currentPetName, image, tcr =>
           {
             _.UpdatePlayerData(tcr.playerData);
             EnableButtons(true);

             this.gui.SetActive(false);
             var tw = _.windowManager.OpenWindow(_.WindowsCatalogue.tutorialWindow2).GetComponent<TutorialWindow>();
             tw.Init(_.lockit.Get("tutorial_contest_header", _.language), _.lockit.Get("tutorial_contest_body", _.language, Utilities.SecondsToCuteDate(tcr.secondsLeft)), _.lockit.Get("ok_button", _.language));
             tw.button.OnClicked.Set(ti =>
             {
               _.windowManager.CloseWindow(tw.gameObject);
               this.OpenBCSelection(true);
               return true;
             });
           });
         }
         else
         {
           // Clothes are saved before joining. Closing the reward popup applies the returned
           // player data, runs AfterBCSend and reopens selection in return mode. A refused join
           // shows nothing.
           _.endpoints.SaveClothes(this.currentPetName, this.clothesModel, cb =>
           {
             _.endpoints.JoinBeautyContest(this.currentBCId, this.currentPetName, image, res =>
            {
              if (res.joined)
              {
                var rewardPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.RewardModalPopup).GetComponent<RewardModalPopup>();
                rewardPopup.SetUp( new RewardInformation[] { new RewardInformation(contest.participation_reward, RewardType.SC) }, RewardModalPopup.ButtonMode.OneButton, () =>
               {
                 _.windowManager.CloseWindow(rewardPopup.gameObject);
                 _.UpdatePlayerData(res.playerData);
                 this.AfterBCSend(res.contestId, res.secondsLeft);
                 this.OpenBCSelection(true);
               }, null, string.Empty);
                this.gui.SetActive(false);
              }
            });
           });
         }
       });
        this.petCamera.gameObject.SetActive(true);

      }
      else
      {
        this.beforeBCHeader.GetComponent<BeforeBCHeaderContainer>().BlinkThese(whatIsMissing);
      }
    }
  }

  /// <summary>
  /// The sent pet is added to petsInBc first, so DecideCurrentPet skips it. The closet then
  /// switches to the next free pet and shows the Pet category.
  /// </summary>
  public void AfterBCSend(int contestId, int secondsLeft)
  {
    this.petsInBc.pets.Add(new PetsInBCResponse.Contestant(this.currentPetName, contestId, secondsLeft));
    var nextPet = DecideCurrentPet(this.currentPetName);
    this.SetPet(nextPet, true);
    this.currentPetName = nextPet;
    this.SelectCategory(ClosetCategories.Pet);
  }

  /// <summary>
  /// The header label ends at one more than the stored star count, read before the trail starts.
  /// </summary>
  public void AnimatePetAfterPurchase()
  {
    this.AnimatePet();
    enqueueStar(_.player.playerData.stars, _.player.playerData.stars + 1, 0f, 0.5f);
  }

  public void enqueueStar(int start, int end, float delay, float time)
  {
    // The trail runs only with a spline and when end is above start; the label is set when the
    // trail has finished.
    if (pawnSpline != null && end > start)
    {
      ShowTrail(pawnSpline, () =>
      {
        this.shopHeader.GetComponentInChildren<SCBarContainer>().starLabel.text = end.ToString();
      });
    }
  }

  /// <summary>
  /// The trail prefab must carry a BezierController, otherwise an exception is thrown. Stop is
  /// called before Play, and FinishSpline runs when playback ends.
  /// </summary>
  private void ShowTrail(MiniGameWindow.Spline spline, Action callback = null)
  {
    var trail = Instantiate(spline.trailPrefab);
    trail.transform.SetParent(this.splines.transform, false);
    BezierController bc = trail.GetComponent<BezierController>();
    if (bc == null) throw new Exception("Trail effects must have BezierController component");
    bc.bezierCurve = spline.curve;
    bc.Stop();
    bc.Play(() => FinishSpline(bc, callback));
  }

  void FinishSpline(BezierController spline, Action callback = null)
  {
    StartCoroutine(FinishSplineCo(spline, callback));
  }

  /// <summary>
  /// Waits the trail's lifetime so its tail can fade, then checks the particles every second until
  /// none is alive, then destroys the trail and runs the callback. Example: with trail time 0.8 s
  /// and particles that die at 1.5 s, one extra 1-second wait follows, and the trail is destroyed
  /// at 1.8 s.
  /// </summary>
  IEnumerator FinishSplineCo(BezierController spline, Action callback)
  {
    TrailRenderer tr = spline.gameObject.GetComponentInChildren<TrailRenderer>();
    if (tr != null && tr.time > 0f)
    {
      yield return new WaitForSeconds(tr.time);
    }
    ParticleSystem[] particles = spline.gameObject.GetComponentsInChildren<ParticleSystem>();
    var isFinished = true;
    do
    {
      isFinished = true;
      foreach (ParticleSystem ps in particles)
      {
        if (ps.IsAlive()) isFinished = false;
      }

      if (!isFinished) yield return new WaitForSeconds(1f);
    }
    while (!isFinished);
    Destroy(spline.gameObject);
    if (callback != null) callback();
  }

  public void MakePetHappy()
  {
    _.petInstance.GetComponent<Animator>().SetTrigger("Happy");
  }

  /// <summary>
  /// When the game is unrated and the 4th or 9th item has been bought, the rate popup opens once
  /// the happy clip's length has passed.
  /// </summary>
  private void AnimatePet()
  {
    _.windowManager.cloudTransition.EnableTouchInput(true);
    _.petInstance.GetComponent<Animator>().SetTrigger("Happy");
    if (!_.player.IsGameRated())
    {
      if (_.player.GetBoughtItemsCount() == 4 || _.player.GetBoughtItemsCount() == 9)
      {
        StartCoroutine(ShowRateUs());
      }
    }
  }

  IEnumerator ShowRateUs()
  {
    yield return new WaitForSeconds(_.HappyClip.length);
    this.gui.SetActive(false);
    _.windowManager.OpenWindow(_.WindowsCatalogue.rateUsPopup);
  }

  /// <summary>
  /// Blackens the current pet and places the curtain over it, the same way SetPetMaterial treats a
  /// pet not owned.
  /// </summary>
  public void PreapareForUnlock(string petName)
  {
    var petInfo = currentPetInstance.GetComponent<PetInfo>();
    petInfo.GetComponent<PetMaterialsContainer>().SetMaterialBlackValue(0, 1.0f);
    CreateAndSetCurtain(petName);

  }

  /// <summary>
  /// Hides the closet through its animator and fades out each managed scroll item, skipping empty
  /// slots.
  /// </summary>
  public void HideAnimation()
  {
    this.GetComponent<Animator>().SetTrigger("Hide");
    foreach (DynamicItem item in masterScroll.manager.managedItems)
    {
      if (item != null) item.GetComponentInChildren<ItemScrollElement>().AnimateVisiblity(false);
    }
  }

  /// <summary>
  /// Reverse of HideAnimation, fading the managed scroll items back in.
  /// </summary>
  public void ShowAnimation()
  {
    this.GetComponent<Animator>().SetTrigger("Show");
    foreach (DynamicItem item in masterScroll.manager.managedItems)
    {
      if (item != null) item.GetComponentInChildren<ItemScrollElement>().AnimateVisiblity(true);
    }
  }

  /// <summary>
  /// Needs a curtain made by CreateAndSetCurtain. Its animator, disabled there, is enabled, cloth
  /// motion is cleared and "open" is triggered, then the send button and notifications are
  /// refreshed.
  /// </summary>
  public void FireTheCurtainEvent()
  {
    this.curtainInstance.GetComponent<Animator>().enabled = true;
    this.curtainInstance.GetComponentInChildren<Cloth>().ClearTransformMotion();
    this.curtainInstance.GetComponent<Animator>().SetTrigger("open");
    this.SetSendButtonActions();
    this.categoryHolder.SetCategoriesNotficationsActive();
  }

  /// <summary>
  /// Reuses a single curtain instance, and shows nothing when the bundle lacks the prefab. The
  /// curtain is parented under the pet container with x reset to 0 and its animator disabled until
  /// FireTheCurtainEvent.
  /// </summary>
  public void CreateAndSetCurtain(string petName)
  {
    if (this.curtainInstance == null)
    {
      var prefab = _.assetBundle.LoadAsset<GameObject>("kotara_prefab", false);
      if (prefab != null)
      {
        this.curtainInstance = Instantiate(prefab);
      }
      else return;
    }
    curtainInstance.SetActive(true);
    this.curtainInstance.GetComponent<CurtainScirpt>().SetCurtainForPet(petName);
    this.curtainInstance.transform.SetParent(this.petAndIslandContainer.transform);
    this.curtainInstance.transform.localPosition = this.curtainInstance.transform.localPosition.getWithX(0f);
    this.curtainInstance.GetComponent<Animator>().enabled = false;
  }

  private void DestroyCurtain()
  {
    if (this.curtainInstance != null) Destroy(this.curtainInstance);
  }

  /// <summary>
  /// SetPetMaterial only hides the curtain for reuse, while InitClosetBC and OnDestroy destroy it.
  /// </summary>
  private void DeactivateCurtain()
  {
    if (this.curtainInstance != null) this.curtainInstance.SetActive(false);
  }

  public void OnTextureRendered(RenderTexture texture)
  {
  }
}
