/*
 * Runs a ball-machine lottery window for share items won in a pet upgrade category.
 * OpenLotteryWindow opens the window behind a cloud transition and calls Init, which idles the
 * machine animator, shows one ball and wires the first button press to start the draw. The balls
 * container calls back to open the ball and show the reward modal, whose button leads to the
 * closet. Every step shares one lazily created machine instance through machineReal.
 */
using System;
using Chui;
using UnityEngine;

public class ShareItemLottery : MonoBehaviour
{
    public Button drawButton;
    private GameObject _machineReal;
    public GameObject machineContainer;
    public TextContent nameOfItem;
    /*********************************************/
    public GameObject openBallButton;
    public GameObject[] ballsArray;

    public PrefabInjector machineInjector;
    UpgradeShop.PetUpgrades drawCategory;
    int[] shareItemIds;

    /// <summary>
    /// Every access goes through InitMachine, so whichever of Start or Init runs first creates the
    /// instance and later calls reuse it.
    /// </summary>
    GameObject machineReal
    {
        get
        {
            InitMachine();
            return _machineReal;
        }
    }

    public static void OpenLotteryWindow(UpgradeShop.PetUpgrades partToUpgrade, int[] itemIds)
    {
        _.windowManager.cloudTransition.MakeSimpleCloudTransitions(() =>
        {
            _.EnableTouch();
            _.windowManager.OpenWindow(_.WindowsCatalogue.shareItemLottery)
                .GetComponent<ShareItemLottery>()
                .Init(partToUpgrade, itemIds);
            //audio
            _.audioManager.playTrack("pet_lottery_ambient_music", 1f);
        });
    }

    void Start()
    {
        _.windowManager.CloseAllWindowsButNotMe(name);

        InitMachine();
    }

    void InitMachine()
    {
        // Only the first call instantiates the prefab from the asset bundle and parents it under
        // machineContainer; z is then replaced while x and y stay as instantiated.
        if (_machineReal == null)
        {
            var machinePrefab = _.assetBundle.LoadAsset<GameObject>("machine_prefab");
            _machineReal = Instantiate(machinePrefab);
            _machineReal.transform.SetParent(machineContainer.transform);
            _machineReal.transform.localPosition = _machineReal.transform.localPosition.getWithZ(-1.41f);
        }
    }

    void FindAndRescaleParticles(GameObject particleParent, float resizeParameter)
    {
    }

    public void Init(UpgradeShop.PetUpgrades category, int[] itemIds)
    {
        machineReal.GetComponent<Animator>().SetBool("Wait", true);
        drawCategory = category;
        shareItemIds = itemIds;
        SetRandomBallActive();
        // Added rather than set, so handlers already on the button stay; the press stops the
        // current track, plays the draw sounds, hides the button, fires buttonPress and clears
        // Wait through startLottery.
        Util.GetEventHandlers(openBallButton).onClicked.Add(
            (TouchInfo ti) =>
            {
                _.audioManager.playTrack("", 0.1f);
                _.audioManager.playAudio("pet_lottery_music", false, 1f);
                _.audioManager.playAudio("Lottery_mono", false, 1f);
                openBallButton.SetActive(false);
                machineReal.GetComponent<Animator>().SetBool("Wait", true);
                machineReal.GetComponent<Animator>().SetTrigger("buttonPress");
                startLottery();
                return true;
            }
        );
    }

    void ShowModal()
    {
        _.audioManager.playTrack("pet_lottery_after_music", 1.5f);
        
        var modal = _.windowManager.OpenWindow(_.WindowsCatalogue.RewardModalPopup)
            .GetComponent<RewardModalPopup>();
        // One reward entry per won item id, in the same order as shareItemIds.
        System.Collections.Generic.List<RewardInformation> arrayOfInformation =
            new System.Collections.Generic.List<RewardInformation>();
        foreach (int item in shareItemIds)
        {
            arrayOfInformation.Add(new RewardInformation(item, RewardType.ShareItem, 0));
        }
        // The modal's button blocks touch, closes the modal and hands over to CloseMeAndReturn,
        // whose transition end event enables touch again.
        modal.SetUp(arrayOfInformation.ToArray(), RewardModalPopup.ButtonMode.OneButton, () =>{
            _.BlockTouch();
            _.windowManager.CloseWindow(modal.gameObject);
            CloseMeAndReturn();
           });
    }

    void CloseMeAndReturn()
    {
        // Registered before the transition starts, so the second callback re-enables the touch
        // that the modal's button blocked.
        _.windowManager.cloudTransition.SetCloudsAnimationEndEvents(() =>{}, () =>{
            _.EnableTouch();
        });
        _.windowManager.cloudTransition.MakeSimpleCloudTransitions(() =>
        {
            _.windowManager.CloseWindow(gameObject);
            var closet = _.windowManager.OpenWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
            closet.InitWithShop(null, Closet.upgradeToCategory(drawCategory));
        });

    }

    void EnableOpenBallButton()
    {
        openBallButton.SetActive(true);
        Util.GetEventHandlers(openBallButton).onClicked.Set(
            (TouchInfo ti) =>
            {
                // Presses are ignored until the balls container reports it has ended; then the
                // ball opens and the modal follows half a second later.
                if (machineInjector.GetComponentInChildren<BallsContainer>().HaveEnded())
                {
                    machineReal.GetComponent<Animator>().SetTrigger("OpenBall");
                    openBallButton.SetActive(false);
                    Invoke("ShowModal", 0.5f);
                }
                return true;
            }
        );
    }

    void OpenBallImmediately ()
    {
        machineReal.GetComponent<Animator>().SetTrigger("OpenBall");
                    openBallButton.SetActive(false);
    }

    public void CloseMe()
    {
        _.windowManager.CloseWindow(this.gameObject);
        // Returns to the share item chooser for the player's pet and the drawn category.
        _.windowManager.OpenWindow(_.WindowsCatalogue.shareItemChooser).GetComponent<ShareItemChooser>()
            .InitWithCategory(_.player.playerData.pet, drawCategory);
    }

    public void startLottery ()
    {
        machineReal.GetComponent<Animator>().SetBool("Wait", false);
    }

    void SetRandomBallActive()
    {
        var ballsContainer = machineReal.GetComponent<BallsContainer>();
        // The container gets both callbacks, so it decides when the ball opens and when the modal
        // appears.
        ballsContainer.SetEndDelegate(OpenBallImmediately);
        ballsContainer.onSignalEnd = ShowModal;
        var arrayOfBalls = ballsContainer.balls;
        // Range with int arguments excludes the upper bound, so randIndex runs from 0 to
        // ballsArray.Length - 1; only the ball at that index stays active, e.g. with index 1 balls
        // 0 and 2 are hidden.
        int randIndex = UnityEngine.Random.Range(0, ballsArray.Length);
        for (int i = 0; i < arrayOfBalls.Length; i++)
        {
            arrayOfBalls[i].SetActive(i == randIndex);
        }

    }
}
