/*
 * Runs a voting round over pairs of pets from a beauty-contest response, showing one pair at a
 * time and recording one score per pair. Init fills the first pair and wires five score buttons; a
 * click appends a value from 0 to 4 to scores and switches the window to its post-vote state. The
 * Next button then calls LoadNextPet, which advances currentPair, rebuilds both pet displays and
 * re-arms the buttons. After the last pair the scores go to JudgeBeautyContest, whose callback
 * updates player data, closes the window and opens a reward popup. Each side's pet, island and
 * island base are moved onto their own layer, Pet1 or Pet2.
 */
using Chui;
using System.Collections.Generic;
using UnityEngine;

public class BeautyContestWindow : MonoBehaviour
{
    public GameObject pet1;
    public GameObject islandBase1;
    public GameObject island1;

    public GameObject pet2;
    public GameObject islandBase2;
    public GameObject island2;
    public Button button1;
    public Button button2;
    public Button button3;
    public Button button4;
    public Button button5;

    /// <summary>
    /// Each vote appends one value, so entry i is the score for pair i and the list is sent
    /// unchanged to JudgeBeautyContest.
    /// </summary>
    private List<int> scores;

    public Camera camera1;
    public Camera camera2;

    /// <summary>
    /// Index into bc.pairs of the pair on screen. It starts at the default 0 and only LoadNextPet
    /// increases it.
    /// </summary>
    private int currentPair;
    private BeautyContestResponse bc;

    public PetTextContent countText;

    public Button zoom1;
    public Button zoom2;


    public PetTextContent topic;
    public PetTextContent name1;
    public PetTextContent name2;
    public PetTextContent stars1;
    public PetTextContent stars2;
    public Button invite1;
    public Button invite2;

    public GameObject next;
    public GameObject buttons;
    // Use this for initialization
    void Start ()
    {
        scores = new List<int>();
    }

    public void Init(BeautyContestResponse bc)
    {
        this.bc = bc;
        topic.text = @_.lockit.Get(bc.topic, @_.language);
        name1.text = bc.pairs[0].pet1.name;
        name2.text = bc.pairs[0].pet2.name;
        stars1.text = bc.pairs[0].pet1.stars.ToString();
        stars2.text = bc.pairs[0].pet2.stars.ToString();

        InitPet(bc.pairs[0].pet1, pet1, islandBase1, island1, LayerMask.NameToLayer("Pet1"));
        InitPet(bc.pairs[0].pet2, pet2, islandBase2, island2, LayerMask.NameToLayer("Pet2"));

        // The counter starts at position 1 of bc.pairs.Count. LoadNextPet rewrites it for later
        // pairs.
        countText.text = @_.lockit.Get("bc.voting", @_.language, 1, bc.pairs.Count.ToString());

        // Values run from 0 for button1 to 4 for button5. Each click records its value and then
        // disables all five buttons until LoadNextPet re-enables them.
        button1.SetClickListener(delegate(TouchInfo ti) {
            scores.Add(0);
            DeactivateButtons();
        });
        button2.SetClickListener(delegate(TouchInfo ti) {
            scores.Add(1);
            DeactivateButtons();
        });
        button3.SetClickListener(delegate(TouchInfo ti) {
            scores.Add(2);
            DeactivateButtons();
        });
        button4.SetClickListener(delegate(TouchInfo ti) {
            scores.Add(3);
            DeactivateButtons();
        });
        button5.SetClickListener(delegate(TouchInfo ti) {
            scores.Add(4);
            DeactivateButtons();
        });

        SetZoomButtons();
        SetInviteButtons();
        SetNextButton();
        // The listener is set only once. LoadNextPet reads currentPair when the click happens, so
        // this one listener serves every pair.
        next.GetComponent<Button>().SetClickListener(delegate(TouchInfo ti) {
            LoadNextPet();
        });
    }

    /// <summary>
    /// Switches from voting to the post-vote state. It enables Next, disables the score buttons,
    /// fires the Animator "hide" trigger and plays the "in" tweens on both invite buttons and Next.
    /// An invite button hidden for a friend is enabled and tweened too, but it stays inactive.
    /// </summary>
    void DeactivateButtons()
    {
        next.GetComponent<Button>().SetEnabled(true);
        button1.SetEnabled(false);
        button2.SetEnabled(false);
        button3.SetEnabled(false);
        button4.SetEnabled(false);
        button5.SetEnabled(false);
        GetComponent<Animator>().SetTrigger("hide");
        invite1.SetEnabled(true);
        ScaleIn(invite1.gameObject);
        invite2.SetEnabled(true);
        ScaleIn(invite2.gameObject);
        ScaleIn(next);
    }


    /// <summary>
    /// Restarts every ScaleTween on g whose id is "in" and leaves tweens with other ids alone.
    /// ScaleOut does the same for "out".
    /// </summary>
    void ScaleIn(GameObject g)
    {
        var tweens = g.GetComponents<ScaleTween>();
        foreach(ScaleTween tween in tweens)
        {
            if (tween.id == "in")
            {
                tween.enabled = true;
                tween.Reset();
            }
        }
    }

    void ScaleOut(GameObject g)
    {
        var tweens = g.GetComponents<ScaleTween>();
        foreach (ScaleTween tween in tweens)
        {
            if (tween.id == "out")
            {
                tween.enabled = true;
                tween.Reset();
            }
        }
    }

    void ActivateButtons()
    {
        button1.SetEnabled(true);
        button2.SetEnabled(true);
        button3.SetEnabled(true);
        button4.SetEnabled(true);
        button5.SetEnabled(true);
    }

    /// <summary>
    /// Next stays disabled until a vote; it is relabelled "done" on the last pair so the following
    /// click submits the scores.
    /// </summary>
    void SetNextButton()
    {
        next.GetComponent<Button>().SetEnabled(false);
        // Example with 3 pairs: at currentPair 2 the test is 3 >= 3, so the label becomes "done".
        // Nothing here sets the label back.
        if(currentPair + 1 >= bc.pairs.Count)
        {
            next.GetComponent<Button>().Text = "done";
        }
    }

    void SetZoomButtons()
    {
        // The pets are captured in locals, so each zoom listener keeps the pair that was current
        // when it was set. LoadNextPet calls this method again to replace them.
        var pet1 = bc.pairs[currentPair].pet1;
        var pet2 = bc.pairs[currentPair].pet2;
        zoom1.SetClickListener(delegate(TouchInfo d)
        {
            var window = @_.windowManager.OpenWindow(@_.WindowsCatalogue.visitFriendWindow);
            var visitWindow = window.GetComponent<VisitFriendWindow>();
            // Passes false for isFriend, so the visit window hides its friends label whatever the
            // contestant's flag is.
            visitWindow.Init(pet1.id, pet1.name, pet1.pet.pet, pet1.pet.clothes, false);
        });
        zoom2.SetClickListener(delegate (TouchInfo d)
        {
            var window = @_.windowManager.OpenWindow(@_.WindowsCatalogue.visitFriendWindow);
            var visitWindow = window.GetComponent<VisitFriendWindow>();
            visitWindow.Init(pet2.id, pet2.name, pet2.pet.pet, pet2.pet.clothes, false);
        });
    }

    void SetInviteButtons()
    {
        var pet1 = bc.pairs[currentPair].pet1;
        var pet2 = bc.pairs[currentPair].pet2;
        // Friends get no invite button. For anyone else the button sends InviteFriend, then
        // disables itself and scales out.
        if (pet1.isFriend)
        {
            invite1.gameObject.SetActive(false);
        }
        else
        {
            invite1.gameObject.SetActive(true);
            invite1.SetClickListener(delegate (TouchInfo d)
            {
                @_.endpoints.InviteFriend(pet1.id);
                invite1.SetEnabled(false);
                ScaleOut(invite1.gameObject);
            });
        }
        if (pet2.isFriend)
        {
            invite2.gameObject.SetActive(false);
        }
        else
        {
            invite2.gameObject.SetActive(true);
            invite2.SetClickListener(delegate (TouchInfo d)
            {
                @_.endpoints.InviteFriend(pet2.id);
                invite2.SetEnabled(false);
                ScaleOut(invite2.gameObject);
            });
        }
    }

    void LoadNextPet()
    {
        // The increment comes before the check, so the click on the last pair takes the submit
        // branch. Example with 3 pairs: index 2 becomes 3, which is not below 3.
        currentPair++;
        if(currentPair < bc.pairs.Count)
        {
            // The "show" trigger is the counterpart of the "hide" fired in DeactivateButtons.
            GetComponent<Animator>().SetTrigger("show");
            ScaleOut(invite1.gameObject);
            ScaleOut(invite2.gameObject);
            ScaleOut(next);
            countText.text = @_.lockit.Get("bc.voting", @_.language, (currentPair + 1).ToString(), bc.pairs.Count.ToString());
            // Destroy is deferred to the end of the frame, so the old children still exist while
            // InitPet below adds the new ones.
            RemoveChildren(pet1);
            RemoveChildren(pet2);
            RemoveChildren(islandBase1);
            RemoveChildren(islandBase2);
            RemoveChildren(island1);
            RemoveChildren(island2);
            name1.text = bc.pairs[currentPair].pet1.name;
            name2.text = bc.pairs[currentPair].pet2.name;
            stars1.text = bc.pairs[currentPair].pet1.stars.ToString();
            stars2.text = bc.pairs[currentPair].pet2.stars.ToString();
            InitPet(bc.pairs[currentPair].pet1, pet1, islandBase1, island1, LayerMask.NameToLayer("Pet1"));
            InitPet(bc.pairs[currentPair].pet2, pet2, islandBase2, island2, LayerMask.NameToLayer("Pet2"));
            camera1.gameObject.SetActive(true);
            camera2.gameObject.SetActive(true);
            SetZoomButtons();
            SetInviteButtons();
            // The score buttons are re-enabled, then SetNextButton disables Next again until the
            // next vote.
            ActivateButtons();
            SetNextButton();
        }
        else
        {
            // Next is disabled first so the done button cannot send the scores a second time while
            // the request is pending.
            next.GetComponent<Button>().SetEnabled(false);
            // The callback runs in order: it applies the returned player data, then inside a cloud
            // transition it closes this window, plays the final track and opens a popup with a
            // single SC reward priced from the player's level.
            @_.endpoints.JudgeBeautyContest(scores, playerData => {
                @_.UpdatePlayerData(playerData, true);
                @_.windowManager.cloudTransition.MakeSimpleCloudTransitions(() =>
                {
                    @_.windowManager.CloseWindow(gameObject);
                    @_.audioManager.playTrack("pet_ingame_music_final");
                    var rewardPopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.RewardModalPopup).GetComponent<RewardModalPopup>();
                    // The first callback only closes the popup. The second, inside another cloud
                    // transition, closes the popup, opens the closet with the player's own pets
                    // and closes the mini-game window.
                    rewardPopup.SetUp(new RewardInformation[]
                    {
                        new RewardInformation(@_.gameModel.prices.getBcReward(@_.player.Level), RewardType.SC, 0)
                    }, RewardModalPopup.ButtonMode.TwoButtonsSend, () =>
                    {
                        @_.windowManager.CloseWindow(rewardPopup.gameObject);
                    }, () =>
                    {
                        @_.windowManager.cloudTransition.MakeSimpleCloudTransitions(() =>
                        {
                            @_.audioManager.playTrack("pet_ingame_music_final");
                            @_.windowManager.CloseWindow(rewardPopup.gameObject);
                            var closetWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.closetWindow);
                            var closet = closetWindow.GetComponent<Closet>();
                            closet.InitWithMyPets(null);
                            @_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow));
                        });
                    });
                });
            });
        }
    }

    /// <summary>
    /// Destroys each direct child of g, and grandchildren go with their parents. Because Destroy is
    /// deferred, the loop can keep walking the transform's children.
    /// </summary>
    void RemoveChildren(GameObject g)
    {
        foreach (Transform child in g.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Builds one contestant in three steps. It instantiates the pet prefab under pet and the
    /// island base from the pet's clothes description under islandBase at local zero, then applies
    /// clothes and island, then sets layer on every object under the three roots.
    /// </summary>
    void InitPet(BeautyContestResponse.Contestant contestant, GameObject pet, GameObject islandBase, GameObject island, int layer)
    {
        GameObject petObject = GameObject.Instantiate(@_.pets.getPrefab(contestant.pet.pet));
        petObject.transform.SetParent(pet.transform, false);
        PetInfo petInfo = petObject.GetComponent<PetInfo>();

        GameObject islandBaseObject = GameObject.Instantiate(petInfo.ClothesDescription.islandBasePrefab);
        islandBaseObject.transform.SetParent(islandBase.transform, false);
        islandBaseObject.transform.localPosition = Vector3.zero;

        // This must run after the island base exists and before the layer loops, so that any
        // objects it adds under island or islandBase also get the layer.
        UpdateClothes(petInfo, contestant.pet.clothes, island, islandBase);

        // GetComponentsInChildren includes the root itself, and with true it also includes
        // inactive objects.
        foreach (Transform t in islandBase.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
        foreach (Transform t in island.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
        foreach (Transform t in pet.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    private void UpdateClothes(PetInfo petInfo, ClothesModel clothesModel, GameObject island, GameObject islandBase)
    {
        // The island's existing children are cleared between SetClothes and SetIsland. Here
        // SetIsland's last argument is false, whereas VisitFriendWindow passes true.
        petInfo.SetClothes(clothesModel.head, clothesModel.body, clothesModel.legs, petInfo);
        foreach (Transform child in island.transform)
        {
            Destroy(child.gameObject);
        }
        petInfo.SetIsland(island, islandBase, clothesModel.island, false);
        petInfo.SetThingy(clothesModel.thingy);
    }

    // Update is called once per frame
    void Update () {
    }
}
