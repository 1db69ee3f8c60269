/*
 * Shows a carousel of the player's pets and the pets not yet owned. Start fetches beauty-contest
 * data, and Initialize then checks whether an unlock is allowed and builds petsToChange, with
 * owned pets first. Each arrow press destroys the shown pet, moves current, spawns the new pet
 * through CreateInstance and sets the buttons to unlocked, locked or ready-to-unlock. Locked pets
 * sit behind a CurtainScirpt curtain; the unlock button starts its open animation. CreateInstance
 * also stores the spawned pet in @_.petInstance, which the curtain reads during the unlock.
 */
using UnityEngine;
using System.Collections.Generic;
using Chui;

public class PetChooserWindow : MonoBehaviour {
	public GameObject pet, islandBase, island;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public GameObject bottomBar;
	public GameObject guiParent;
	public GameObject shopButton, backButton, chooseButton, unlockButton;
	public PetTextContent unlockInfo;
	public Button ranking;
	public GameObject mustUnlockMiniWindow, isInContestWindow;
	public PetTextContent contestTimeLeft;
	public Injector scBarInjector;
	private SCBarContainer scBar;
	private PetTextContent starLabel, scLabel;
	private GameObject starIcon;
	private GameObject curtainInstance;
	private GameObject instance;
	private int current;
	/// <summary>
	/// Owned pets come first, then unowned pets in sequence order; current is an index into this
	/// list.
	/// </summary>
	private List<PetRepresentation> petsToChange;
	public Button petViewButton;
	public GameObject hand;

	void Start() {
		@_.endpoints.GetPetsInBC(res => {
			Initialize(res);

			// The carousel and action buttons are wired only once the contest data has arrived,
			// while the back button below works at once.
			leftArrow.GetComponent<Button>().SetClickListener(ti => GoToNext(false));
			rightArrow.GetComponent<Button>().SetClickListener(ti => GoToNext(true));
			chooseButton.GetComponent<Button>().SetClickListener(ti => BeautyContest());
			shopButton.GetComponent<Button>().SetClickListener(ti => OpenShop());
			unlockButton.GetComponent<Button>().SetClickListener(ti => unlockNewPet());
			ranking.SetClickListener((ti) => OpenRanking());
		});
		backButton.GetComponent<Button>().SetClickListener(ti => CloseMeAndReturn());
		@_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.petChooserWindow).OnBlendeAdded = () => OnBlendeAdded();
		@_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.petChooserWindow).OnBlendeRemoved = () => OnBlendeRemoved();
		// The unlock tutorial is added at most once, and it shows its hand as soon as it starts.
		if(@_.player.isSecondPetUnlockable() && gameObject.GetComponent<UnlockPetTutorial>() == null) {
			UnlockPetTutorial unlockPetTutorial = gameObject.AddComponent<UnlockPetTutorial>();
			unlockPetTutorial.hand = hand;
			unlockPetTutorial.unlockButton = unlockButton;
		}
	}

	void OnDestroy() {
		// The curtain is instantiated at the scene root rather than under this window, so it has
		// to be destroyed here.
		if(curtainInstance != null) {
			Destroy(curtainInstance);
		}
	}

	void OnBlendeAdded() {
		guiParent.SetActive(false);
	}

	void OnBlendeRemoved() {
		guiParent.SetActive(true);
	}

	void OpenRanking() {
		@_.windowManager.OpenWindow(@_.WindowsCatalogue.rankingMenu).GetComponent<RankingMenu>().Init("mypets", null);
	}

	void Initialize(PetsInBCResponse pets) {
		@_.endpoints.CheckIfAbleToUnlockPet(canUnlock => {
			// Stores the server's answer, which later decides whether the unlock button is
			// enabled.
			@_.player.playerData.switchPets = canUnlock;
			Dictionary<string, PlayerData.PetChooserData> unlockedPets = @_.player.playerData.getAllPetsEver();
			List<string> listedPets = @_.gameModel.content.getAnimalNameSequence();

			petsToChange = new List<PetRepresentation>();
			foreach(var item in unlockedPets) {
				petsToChange.Add(new PetRepresentation(item.Key, item.Value.clothes, false, item.Value.isMaxed, pets.GetContest(item.Key)));
			}
			foreach(var item in listedPets) {
				if(!unlockedPets.ContainsKey(item)) {
					// Unowned pets are added as locked, with empty clothes and no maxed flag.
					petsToChange.Add(new PetRepresentation(item, new ClothesModel(), true, false, pets.GetContest(item)));
				}
			}

			// With a single pet there is nothing to cycle, so both arrows are hidden.
			leftArrow.SetActive(petsToChange.Count > 1);
			rightArrow.SetActive(petsToChange.Count > 1);
			scBar = scBarInjector.transform.GetChild(0).GetComponent<SCBarContainer>();
			scBar.FillWithData();
			setPetUnlockedState();
			CreateInstance();
		});
	}

	void BeautyContest() {
		JoinBeautyContestWindow joinBeautyContestWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.joinBeautyContestWindow).GetComponent<JoinBeautyContestWindow>();
		// index pins the pet shown when the contest window opened; if the player browses away,
		// only that pet's stored contestant changes and the visible buttons stay as they are.
		int index = current;
		joinBeautyContestWindow.Init(petsToChange[current].animalID,
			@_.player.playerData.getClothesOfPet(petsToChange[current].animalID),
			(res) => {
				if(res.joined) {
					var contestant = new PetsInBCResponse.Contestant();
					contestant.contestId = res.contestId;
					contestant.timeLeft = res.secondsLeft;
					contestant.pet = petsToChange[index].animalID;
					petsToChange[index].contestant = contestant;
					if(index == current) {
						chooseButton.GetComponent<Button>().SetEnabled(false);
						isInContestWindow.SetActive(true);
						isInContestWindow.GetComponentInChildren<PetTextContent>().text = @_.lockit.Get("content_timebc_petchooserwindow", @_.language, Utilities.hours(res.secondsLeft));
					}
				}
			});
	}

	void CloseMeAndReturn() {
		@_.windowManager.cloudTransition.MakeSimpleCloudTransitions(() => {
			@_.windowManager.CloseWindow(this);
			MiniGameWindow miniGameWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
			
			miniGameWindow.Init(null);
		});
	}

	void OpenShop() {
		string name = petsToChange[current].animalID;
		@_.windowManager.OpenWindow(@_.WindowsCatalogue.upgradeShopWindow).GetComponent<UpgradeShop>().Init(name, @_.player.playerData.clothes[name]);
	}


	void GoToNext(bool forward) {
		Destroy(instance);
		// The shop and share windows refer to the previous pet, so they are closed.
		@_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.upgradeShopWindow));
		@_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.shareItemChooser));
		// C# modulo keeps the sign, so with 3 pets stepping back from 0 gives -1, which the next
		// line wraps to 2; stepping forward from 2 gives 0.
		current = (current + (forward ? 1 : -1)) % petsToChange.Count;
		current = current < 0 ? petsToChange.Count - 1 : current;
		CreateInstance();
		isInContestWindow.SetActive(false);
		mustUnlockMiniWindow.SetActive(false);
		if(petsToChange[current].isPetLocked) {
			// Only the locked pet that directly follows the player's current pet in sequence can
			// be unlocked; pets further along show the plain locked state.
			if(@_.gameModel.content.getNextPetID(@_.player.playerData.pet) == petsToChange[current].animalID) {
				setPetToUnlockState();
			}
			else {
				setPetLockedState();
			}
		}
		else {
			setPetUnlockedState();
		}
		setContestButtonState();
	}

	bool isTutorialEnabled() {
		// True only for a maxed pet at index 1.
		return petsToChange[current].isPetMaxed && current == 1;
	}

	void setPetUnlockedState() {
		unlockButton.SetActive(false);
		unlockInfo.gameObject.SetActive(false);
		// A pet that isn't maxed shows the must-unlock window instead of its contest status.
		if(!petsToChange[current].isPetMaxed) {
			mustUnlockMiniWindow.SetActive(true);
		}
		else if(petsToChange[current].contestant != null) {
			isInContestWindow.SetActive(true);
			isInContestWindow.GetComponentInChildren<PetTextContent>().text = @_.lockit.Get("content_timebc_petchooserwindow", @_.language, Utilities.hours(petsToChange[current].contestant.timeLeft));
		}
		shopButton.GetComponent<Button>().isDisabled = false;
		chooseButton.GetComponent<Button>().isDisabled = false;
		// Revalidate applies the changed isDisabled flags to the buttons.
		shopButton.GetComponent<Button>().Revalidate();
		chooseButton.GetComponent<Button>().Revalidate();
		Animator animator = bottomBar.GetComponent<Animator>();
		// The bottom bar is shown again only if it is currently in its Hidden state.
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("Hidden")) {
			animator.SetTrigger("show");
		}
	}

	void setPetLockedState() {
		unlockButton.SetActive(true);
		unlockInfo.gameObject.SetActive(true);
		unlockButton.GetComponent<Button>().isDisabled = true;
		shopButton.GetComponent<Button>().isDisabled = true;
		chooseButton.GetComponent<Button>().isDisabled = true;
		unlockButton.GetComponent<Button>().Revalidate();
		shopButton.GetComponent<Button>().Revalidate();
		chooseButton.GetComponent<Button>().Revalidate();
		Animator animator = bottomBar.GetComponent<Animator>();
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("Show")) {
			animator.SetTrigger("hide");
		}
	}

	void setPetToUnlockState() {
		unlockButton.SetActive(true);
		// The hint text appears exactly when the server refused the unlock, and the button is
		// disabled then too.
		unlockInfo.gameObject.SetActive(!@_.player.playerData.switchPets);
		unlockButton.GetComponent<Button>().isDisabled = !@_.player.playerData.switchPets;
		shopButton.GetComponent<Button>().isDisabled = true;
		chooseButton.GetComponent<Button>().isDisabled = true;
		unlockButton.GetComponent<Button>().Revalidate();
		shopButton.GetComponent<Button>().Revalidate();
		chooseButton.GetComponent<Button>().Revalidate();
		Animator animator = bottomBar.GetComponent<Animator>();
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("Show")) {
			bottomBar.GetComponent<Animator>().SetTrigger("hide");
		}
	}

	void unlockNewPet() {
		// Touch input stays off after this; CurtainScirpt.UnlockPet's callback is one place that
		// turns it back on.
		curtainInstance.GetComponent<Animator>().SetTrigger("open");
		@_.windowManager.cloudTransition.EnableTouchInput(false);
		UnlockPetTutorial tutorial = GetComponent<UnlockPetTutorial>();
		if(tutorial != null) {
			tutorial.OnUnlock();
		}
	}

	void CreateAndSetCurtain(string petName) {
		if(curtainInstance == null) {
			// The prefab is loaded only when no curtain exists, including after the curtain
			// destroyed itself, since a destroyed object compares equal to null.
			GameObject curtain = @_.assetBundle.LoadAsset<GameObject>("kotara_prefab", false);
			curtainInstance = Instantiate(curtain);
		}
		curtainInstance.SetActive(true);
		curtainInstance.GetComponent<CurtainScirpt>().SetCurtainForPet(petName);
	}

	void DeactivateCurtain() {
		if(curtainInstance != null) {
			curtainInstance.SetActive(false);
		}
	}
	
	void CreateInstance() {
		GameObject originPetObject = @_.pets.getPrefab(petsToChange[current].animalID);
		instance = Instantiate(originPetObject);
		instance.transform.SetParent(pet.transform, false);

		instance.transform.localRotation = originPetObject.transform.rotation;
		// CurtainScirpt reads this shared reference to darken and cheer the pet during the unlock.
		@_.petInstance = instance;
		PetInfo petInfo = instance.GetComponent<PetInfo>();
		ClothesModel model = @_.player.playerData.getClothesOfPet(petsToChange[current].animalID);
		petInfo.SetClothes(model, null);
		petInfo.SetIsland(island, islandBase, model.island, true);
		petInfo.SetThingy(model.thingy, null);
		petInfo.CheckAndSetPetDirt();
		if(petsToChange[current].isPetLocked) {
			// Locked pets go through SetMaterialBlackValue and get a curtain chosen by the
			// prefab's petName, which must match a CurtainInformations entry or the default is
			// used.
			instance.GetComponent<PetMaterialsContainer>().SetMaterialBlackValue(0, 1.0f);
			CreateAndSetCurtain(petInfo.petName);
		}
		else {
			DeactivateCurtain();
		}
		setContestButtonState();
	}

	void setContestButtonState() {
		// The contest button is off for pets already in a contest or not maxed, and it can
		// override the enabling done in setPetUnlockedState.
		if(petsToChange[current].contestant != null || !petsToChange[current].isPetMaxed) {
			chooseButton.GetComponent<Button>().SetEnabled(false);
		}
		else {
			chooseButton.GetComponent<Button>().SetEnabled(true);
		}
	}

	private class PetRepresentation {
		public string animalID;
		public ClothesModel clothes;
		public bool isPetLocked;
		public bool isPetMaxed;
		public PetsInBCResponse.Contestant contestant;
		public int timeLeft;

		public PetRepresentation(string name, ClothesModel model, bool locked, bool isMaxed, PetsInBCResponse.Contestant contestant) {
			animalID = name;
			// The clothes are cloned, so the entry does not share the model it was built from.
			clothes = model.Clone();
			isPetLocked = locked;
			isPetMaxed = isMaxed;
			this.contestant = contestant;
		}
	}
}
