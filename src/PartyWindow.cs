/*
 * Runs the party scene, where the player's pet and a friend's pet dance beside a music mini-game.
 * Init creates the mini-game first, then fetches the friend from the server or, for a negative id,
 * uses a tutorial party animal. CreateInstance spawns both pets, mirrors them with SetAllPositions
 * and schedules the pets' entrance, the dances and the music through Invoke, timed from the
 * mini-game's countdown. When the mini-game reports its score through EndParty, the end animations
 * play, the score goes to the server and a reward popup leads back to the mini-game window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chui;

public class PartyWindow : MonoBehaviour {
	public float petScale = 0.95f;
	public Vector3 rotation = new Vector3(0, 200f, 0);
	public Vector3 positionDiffrence = new Vector3(0.57f, -0.1f, 0f);
	public Vector3 cameraOffset = new Vector3(0, -32f, 83f);
	public GameObject pet, islandBase, island;
	public Button goBackButton, endPartyButton;
	public GameObject islandContainer;
	public Vector3 islandContainerPosition;
	public Vector3 islandContainerRotation;
	public PetTextContent scaleT, rotT, xDiffT, camZT;
	public PlayerData partyFriend;
	private float rewardForParty;
	public GameObject minigameToCreate;
	private GameObject minigameInstance;
	private GameObject firstPet;
	private GameObject secondPet;
	/// <summary>
	/// Reads through minigameInstance, so it fails before CreateMinigame has run.
	/// </summary>
	private float countdownTime { get { return minigameInstance.GetComponent<MusicMiniGame>().countdownTime; } }
	public static bool startWithAnimation = true;

	void Start () {
		@_.windowManager.CloseAllWindowsButNotMe(name);
	}

	void Return() {
		// Drops pending Invoke calls, such as the music and dance starts, so they do not fire
		// after the window closes.
		CancelInvoke();
		@_.windowManager.CloseWindow(this);
		MiniGameWindow miniGame = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
		miniGame.Init(null);
	}

	public void Init(int friendId, float cashMoney) {
		// Must come first because the Invoke delays in CreateInstance read countdownTime from the
		// created mini-game.
		CreateMinigame();
		rewardForParty = cashMoney;
		// A negative friendId skips the server: CreateInstance then builds a tutorial party animal
		// as the friend.
		if(friendId >= 0) {
			@_.endpoints.GetFriend(friendId, (response) => {
				partyFriend = response.playerData;
				CreateInstance(friendId);
			});
		}
		else {
			CreateInstance(friendId);
		}
	}

	void CreateMinigame() {
		minigameInstance = Instantiate(minigameToCreate);
		minigameInstance.transform.parent = transform;
		minigameInstance.transform.localScale = Vector3.one;
		// EndParty is handed over as the callback the mini-game calls with its score.
		minigameInstance.GetComponent<MusicMiniGame>().InitMinigame(EndParty);
	}

	public void EndParty(float musicGameScore) {
		setUpEndAnimations();
		@_.audioManager.playAudio("Baloon_fly_away");
		// Touch stays off until the server answers PartyHard and the reward popup opens.
		@_.windowManager.cloudTransition.EnableTouchInput(false);
		OpenWindowAfterParty(rewardForParty, musicGameScore);
		@_.audioManager.playTrack("pet_ingame_music_final");
	}

	void OpenWindowAfterParty(float money, float score) {
		// The score is scaled by 100 and floored, so 0.876 sends 87; money is floored too, so 12.9
		// is shown as 12.
		int roundedScore = Mathf.FloorToInt(score * 100);
		int roundedMoney = Mathf.FloorToInt(money);

		@_.endpoints.PartyHard(partyFriend.id, roundedScore, (playerData) => {
			@_.EnableTouch();
			RewardModalPopup windowPopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.RewardModalPopup).GetComponent<RewardModalPopup>();
			@_.EnableTouch();
			// Points the tutorial hand at the popup's claim button.
			GetComponent<TutorialGui>().ShowHandLeftPoint(windowPopup.claimButton.gameObject);
			// The two-button layout with a share action appears only after the tutorial and with
			// Facebook logged in; otherwise one claim button is shown.
			if (@_.player.TutorialFinished && @_.fb.IsLoggedIn) {
				windowPopup.SetUp(new RewardInformation[] {new RewardInformation(roundedMoney, RewardType.PartyScore, roundedScore)},
					RewardModalPopup.ButtonMode.TwoButtonsFB,
					() => {
						@_.windowManager.CloseWindow(this);
						@_.windowManager.CloseWindow(windowPopup);
						GameObject miniGame = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow);
						miniGame.GetComponent<MiniGameWindow>().Init(null);
					},
					() => {
						// Stats mark the start and end of sharing, and only the popup closes when
						// sharing completes, leaving the party window open.
						@_.endpoints.SendStat("partyShareStart");
						@_.fb.Share(@_.lockit.Get("fp_share_party_name", @_.language, null),
							@_.lockit.Get("fp_share_party_description", @_.language, null),
							@_.lockit.Get("fp_share_party_caption", @_.language, null),
							() => {
								@_.endpoints.SendStat("partyShareEnd");
								@_.windowManager.CloseWindow(windowPopup);
							});
					}, @_.lockit.Get("rewardmodal_header_score", @_.language, null));
			}
			else {
				windowPopup.SetUp(new RewardInformation[] {new RewardInformation(roundedMoney, RewardType.PartyScore, roundedScore)},
					RewardModalPopup.ButtonMode.OneButton,
					() => {
						// The windows are swapped in the transition's second callback, while the
						// clouds cover the screen.
						@_.windowManager.cloudTransition.MakeCloudTransitions(
							1.5f,
							.2f,
							.3f,
							() => {},
							() => {
								@_.windowManager.CloseWindow(this);
								@_.windowManager.CloseWindow(windowPopup);
								GameObject miniGame = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow);
								miniGame.GetComponent<MiniGameWindow>().Init(null);
								MiniGameTutorial tut = miniGame.GetComponent<MiniGameTutorial>();
								if(!@_.player.TutorialFinished) {
									// Players still in the tutorial are moved to the PartyEnded
									// step.
									@_.ChangeStep(MiniGameTutorial.TutorialEnum.PartyEnded);
								}
								if(tut != null) {
									tut.OnPartyEnd();
								}
							},
							() => { }
						);
					}, null, @_.lockit.Get("rewardmodal_header_score", @_.language, null));
			}
		});
	}

	IEnumerator HelpExit() {
		// Waits four seconds before the tutorial hand points at the end-party button.
		yield return new WaitForSeconds(4f);
		TutorialGui gui = GetComponent<TutorialGui>();
		gui.ShowHandLeftPoint(endPartyButton.gameObject);
	}


	void CreateInstance(int friendId) {
		firstPet = createPet(@_.player.playerData.pet, @_.player.playerData.clothes[@_.player.playerData.pet]);
		if(friendId < 0) {
			partyFriend = new PlayerData();
			// The fake friend gets a one-entry clothes dictionary keyed by its pet, so the clothes
			// lookup below finds it.
			fakefriend partyAnimal = TutorialRespones.GetPartyAnimal();
			partyFriend.clothes = new Dictionary<string, ClothesModel>();
			partyFriend.clothes.Add(partyAnimal.pet, partyAnimal.clothes);
			partyFriend.pet = partyAnimal.pet;
		}
		secondPet = createPet(partyFriend.pet, partyFriend.clothes[partyFriend.pet]);
		secondPet.GetComponent<PetInfo>().SetIsland(island, islandBase, partyFriend.clothes[partyFriend.pet].island);

		// The player's pet is hidden here and positioned while hidden; only enablePet makes it
		// active again.
		firstPet.SetActive(false);
		SetAllPositions();
		if(startWithAnimation) {
			setUpAllAnimations();
		}
		// Music starts when the chicken dance of the first pet starts (same 3.15 s plus
		// countdown), keeping sound and dance in step however long a friend's pets take to come.
		Invoke("PlayPartyMusic", 3.15f + countdownTime);
		// The balloon landing sound plays 0.35 s after the pets are created.
		Invoke("PlayBallonLand", .35f);
		islandContainer.transform.localPosition = islandContainerPosition;
		islandContainer.transform.eulerAngles = islandContainerRotation;
	}

	void setUpEndAnimations() {
		// Clearing BalloonsReady and Chicken and firing Balloons again stops the first pet's dance
		// for the balloon exit, while the second pet simply stops dancing.
		firstPet.GetComponent<Animator>().SetBool("BalloonsReady", false);
		firstPet.GetComponent<Animator>().SetBool("Chicken", false);
		firstPet.GetComponent<Animator>().SetTrigger("Balloons");

		secondPet.GetComponent<Animator>().SetBool("ChickenNoBalloons", false);
	}

	void setUpAllAnimations() {
		// Activation runs 0.01 s later through Invoke.
		Invoke("enablePet", 0.01f);
	}

	void enablePet() {
		firstPet.SetActive(true);
		firstPet.GetComponent<Animator>().SetBool("BalloonsReady", true);
		firstPet.GetComponent<Animator>().SetBool("Chicken", false);
		firstPet.GetComponent<Animator>().SetTrigger("Balloons");

		secondPet.GetComponent<Animator>().SetTrigger("Happy");

		// Times count from enablePet: with a countdownTime of 3, the mini-game starts at 2.15 s,
		// the first pet dances at 6.15 s and the second at 6.22 s.
		Invoke("startMiniGame", 2.15f);
		Invoke("startChickenDanceFirst", 3.15f + countdownTime);
		Invoke("startChickenDanceSecond", 3.22f + countdownTime);
	}
	void startChickenDanceFirst() {
		// The null checks let a delayed call end quietly if its pet is gone.
		if(firstPet == null)
			return;
		firstPet.GetComponent<Animator>().SetBool("Chicken", true);
	}

	void startChickenDanceSecond() {
		if(secondPet == null)
			return;
		secondPet.GetComponent<Animator>().SetBool("ChickenNoBalloons", true);
	}

	void startMiniGame() {
		minigameInstance.GetComponent<MusicMiniGame>().StartMinigame();
	}

	GameObject createPet(string petName, ClothesModel clothes) {
		GameObject originPetObject = @_.pets.getPrefab(petName);
		GameObject petIns = Instantiate(originPetObject);
		// SetParent with false keeps local values, and the prefab's own rotation is then reused as
		// the local rotation.
		petIns.transform.SetParent(pet.transform, false);

		petIns.transform.localRotation = originPetObject.transform.rotation;

		PetInfo petInfo = petIns.GetComponent<PetInfo>();

		petInfo.SetClothes(clothes, petInfo);
		// Skin comes from the same clothes model as the outfit.
		petInfo.SetSkin(clothes.skin, true);
		return petIns;
	}

	public void PlayPartyMusic() {
		@_.audioManager.playTrack("pet_party_new_v1", 0.75f);
	}

	public void PlayBallonLand() {
		@_.audioManager.playAudio("Baloon_land");
	}

	public void Update() {

	}

	void SetRandomColors() {
	}

	public void SetAllPositions () {
		float nscale;
		// Each text field falls back to the pet's or the camera holder's current value when its
		// text isn't a number.
		float scale = float.TryParse(scaleT.text, out nscale) ? nscale : firstPet.transform.localScale.x;

		float nrot;
		float rot = float.TryParse(rotT.text, out nrot) ? nrot : firstPet.transform.eulerAngles.y;
		// An unparsable field is rewritten with the value kept.
		rotT.text = "" + rot;

		float nxDiff;
		float xDiff = float.TryParse(xDiffT.text, out nxDiff) ? nxDiff : firstPet.transform.localPosition.x;

		float nCamZPos;
		float camZPos = float.TryParse(camZT.text, out nCamZPos) ? nCamZPos : pet.transform.parent.localPosition.z;
		camZT.text = "" + camZPos;

		if(firstPet != null) {
			firstPet.transform.eulerAngles = rotation.getWithY(rot);
			firstPet.transform.localScale = new Vector3(scale, scale, scale);
			firstPet.transform.localPosition = positionDiffrence.getWithX(xDiff);
		}
		if(secondPet != null) {
			// The second pet mirrors the first: with rot 200 it turns to 160, and with xDiff 0.57
			// it sits at -0.57.
			secondPet.transform.eulerAngles = rotation.getWithY(360 - rot);
			secondPet.transform.localScale = new Vector3(scale, scale, scale);
			secondPet.transform.localPosition = positionDiffrence.getWithX(-xDiff);
		}
		// The camera holder's position is cameraOffset after getWithZ with camZPos, multiplied by
		// 10.
		pet.transform.parent.localPosition = cameraOffset.getWithZ(camZPos) * 10;
	}
}
