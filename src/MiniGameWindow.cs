/*
 * Drives the main mini-game screen: it spawns the pet, shows the food, play and energy gauges and
 * the star and soft-currency counters, and wires the screen's buttons to other windows. Initialize
 * copies the server's PlayerData meters into the local stats dictionary and draws the gauges from
 * it. Later changes arrive as new PlayerData, which updatePlayerData turns into tweens queued on
 * @_.tweener; each tween step writes back into stats and redraws one gauge. Update counts down the
 * player's refresh timers and asks for fresh data when one runs out, with isPlayerDataAcknowledged
 * allowing only one request in flight. Trails, confetti and popups run as coroutines that clean up
 * their own objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Tweener;
using Chui;

/// <summary>
/// Needs TutorialGui on the same GameObject, since the spin-hand and party code call
/// GetComponent&lt;TutorialGui&gt;() without a null check.
/// </summary>
public class MiniGameWindow : MonoBehaviour
{
    [System.Serializable]
    public class Spline
    {
        /// <summary>
        /// Must carry a BezierController on its root, or ShowTrail throws.
        /// </summary>
        public GameObject trailPrefab;
        public BezierCurve curve;
    }

    [System.Serializable]
    public class ProgressBar
    {
        public PetTextContent label;
        
        /// <summary>
        /// Rotated by setValue: 245 degrees at 0% down to 0 degrees at 100%.
        /// </summary>
        public AnchoredWidget progress;
        /// <summary>
        /// Its left anchor offset is moved by setValue to clip the fill.
        /// </summary>
        public AnchoredWidget mask;
        
        public GameObject      sadPointer;

        public QuadContent     iconObject;

        public Color           lowColor;
        public Color           highColor;
        
        public Texture         lowMask;
        public Texture         highMask;

        public Texture         lowIcon;
        public Texture         middleIcon;
        public Texture         highIcon;

        /// <summary>
        /// Offset used at and above the proc threshold; maskLeftAnchorMin is the offset at 0%.
        /// </summary>
        public float           maskLeftAnchorMax = -69f;
        public float           maskLeftAnchorMin = 14f;

        /// <summary>
        /// Fraction of the gauge above which the mask offset stops interpolating and snaps to
        /// maskLeftAnchorMax.
        /// </summary>
        public float           proc = 0.55f;

        /// <summary>
        /// Takes a 0–1 fraction. Mathf.Lerp clamps it, so the pointer angle stays between 36 and
        /// -216 degrees; 0.5 gives -90.
        /// </summary>
        public void setPointerRotation(float value)
        {
            sadPointer.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(36f, -216f, value));
        }

        /// <summary>
        /// Picks the icon from a 0–1 fraction: up to 0.3 low, up to 0.7 middle, above that high. So
        /// 0.3 gives low, 0.31 middle and 0.71 high.
        /// </summary>
        public void ChangeIconTexture(float value)
        {
            // Reading Renderer.material gives this renderer its own material instance, so the
            // texture swap below affects only this icon.
            iconObject.material = iconObject.GetComponent<Renderer>().material;

            Texture iconTexture = null;

            if (value <= 0.3f)
            {
                iconTexture = lowIcon;
            }
            else
            if (value <= 0.7f)
            {
                iconTexture = middleIcon;
            }
            else
            {
                iconTexture = highIcon;
            }

            // Compares texture names so the texture is only reassigned when the band changes. The
            // current mainTexture must be non-null for this to work.
            if (iconObject.material.mainTexture.name != iconTexture.name)
            {
                iconObject.material.mainTexture = iconTexture;
            }
        }

        /// <summary>
        /// Takes a percentage (0–100). It updates the label, fill rotation, icon, colour/ramp pair
        /// and mask from that one value.
        /// </summary>
        public void setValue(float value)
        {
            // A gauge without a progress widget is left untouched, including its label.
            if (progress == null)
            {
                return;
            }

            label.text = @_.lockit.Get("number", @_.language, value) + "%";

            // For example, 50 becomes 0.5. This gives a fill angle of 122.5 and, since 0.5 is not
            // above the default proc of 0.55, a mask offset of Lerp(14, -69, 0.5) = -27.5.
            float realValue = value / 100f;

            float boredProc = @_.gameModel.GetAnimationBoredProc();

            progress.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(245f, 0f, realValue));

            // Points the QuadContent at the renderer's own material instance so the colour and
            // ramp changes below stay on this gauge.
            progress.GetComponent<QuadContent>().material = progress.GetComponent<Renderer>().material;

            ChangeIconTexture(realValue);

            // Two different thresholds apply here. The colour and ramp switch uses the shared
            // bored threshold from the game model, held in boredProc.
            // The mask below uses this.proc, the serialized field, which defaults to 0.55.
            if (realValue <= boredProc)
            {
                progress.GetComponent<Renderer>().material.SetColor("_Color", lowColor);
                progress.GetComponent<Renderer>().material.SetTexture("_GradientRamp", lowMask);
            }
            else
            {
                progress.GetComponent<Renderer>().material.SetColor("_Color", highColor);
                progress.GetComponent<Renderer>().material.SetTexture("_GradientRamp", highMask);
            }
            
            // At 0.6 with the default proc, the offset jumps straight to maskLeftAnchorMax (-69)
            // instead of interpolating.
            if (realValue > this.proc)
            {
                mask.leftAnchor.offset = maskLeftAnchorMax;
            }
            else
            {
                mask.leftAnchor.offset = Mathf.Lerp(maskLeftAnchorMin, maskLeftAnchorMax, realValue);
            }
        }
    }

    /// <summary>
    /// Holds the pet and its island. GoToShop and GoToMyPets detach it and hand it to the closet
    /// window.
    /// </summary>
    public PetAndIslandContainer petIslandContainer;

    public ProgressBar food;
    public ProgressBar play;

    public PetTextContent      energyLabel;
    public PetTextContent      energyDescriptionLabel;

    public PetTextContent      starLabel;

    public PetButton               spinButton;
    /// <summary>
    /// wakeUpPet checks its IsWheeling flag before re-enabling the spin button.
    /// </summary>
    public GameWheel               wheel;

    /// <summary>
    /// Easing curve shared by every stat tween queued in this class.
    /// </summary>
    public AnimationCurve statCurve;

    public Button addEnergy;

    public PetTextContent softCurrency;
    public PetTextContent softCurrencyTime;

    public Button customize;
    public Button settings;

    /// <summary>
    /// Bar angles in degrees: full energy maps to energyBarLow and zero energy to energyBarHigh.
    /// </summary>
    public float energyBarLow = 2f;
    public float energyBarHigh = 57.7f;

    public PetTextContent notifications;
    public PetTextContent shopNotifications;

    public PetTextContent rankingNotification;

    public GameObject      energyBarObj;

    public GameObject      gui;

    public GameObject      starIcon;

    public StarAnimation   starFX;

    public Button          shopButton;
    public Button          petButton;

    public Button          cheatButton;

    /// <summary>
    /// Initialize reads an SCBarContainer from its first child and rebinds the star and currency
    /// fields to that container's widgets.
    /// </summary>
    public Chui.Injector   scBarInjector;

    public PetTextContent destructionTime;

    public GameObject addEnergyButton;

    public GameObject menuHolder;
    private MenuMenu _menu;

    /// <summary>
    /// Searches menuHolder, including inactive children, and caches the first MenuMenu found. When
    /// none exists it returns null and searches again on the next access.
    /// </summary>
    public MenuMenu menu
    {
        get
        {
            if (_menu == null)
            {
                MenuMenu[] menus = menuHolder.GetComponentsInChildren<MenuMenu>(true);

                if (menus.Length > 0)
                {
                    _menu = menus[0];
                    return _menu;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return _menu;
            }
        }
    }

    public GameObject hand;

    public GameObject toggleGui;

    /// <summary>
    /// Handle of the pending HelpSpinCo coroutine, kept so a new prompt or HideSpinHand can stop
    /// it.
    /// </summary>
    IEnumerator         helpSpin;

    /// <summary>
    /// Starts true. It goes false once Update requests player data and back to true in
    /// updatePlayerData, so only one refresh is in flight at a time.
    /// </summary>
    private bool        isPlayerDataAcknowledged = true;

    public GameObject confettiLoop;

    public GameObject confettiLeft;

    public GameObject confettiRight;

    public Spline coinTrail;
    public Spline shopTrail;
    public Spline starTrail;
    public Spline funTrail;
    public Spline foodTrail;
    public Spline energyTrail;

    public GameObject splines;
    public GameObject shopAnimation;

    public GameObject gifts;
    public GameObject giftsIcon;
    public GameObject gitfsTimer;

    /// <summary>
    /// When set, the gift countdown text is blanked instead of showing the remaining time.
    /// </summary>
    public bool isGiftGrayscaled;

    /// <summary>
    /// Runs only on resume (pauseStatus false). It refetches player data and animates the
    /// differences, rechecks pet dirt, and opens the notifications window when there are unread
    /// messages and this is the only open window.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            @_.endpoints.GetPlayerData((PlayerData pd) => {
                updatePlayerData(pd);

                if (@_.petInstance != null)
                {
                    @_.petInstance.GetComponent<PetInfo>().CheckAndSetPetDirt();
                }

                if (pd.hasUnreadMessages())
                {
                    if(@_.windowManager.GetOpenedWindowsCount() == 1)
                    {
                        @_.windowManager.OpenWindow(@_.WindowsCatalogue.notificationsWindow);
                    }
                }

                if (HelloSupported())
                {
                    _.endpoints.ShouldSayHello((ShouldSayHelloResponse res) =>
                    {
                        if (_.player != null
                            && _.player.TutorialFinished
                            && res.shouldSayHello
                            )
                        {
                            SayHello();
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Returns false, so the ShouldSayHello requests here and in Initialize are not sent.
    /// </summary>
    private bool HelloSupported()
    {
        return false;
    }

    public void SayHello()
    {
    }

    private void OnEnable()
    {
        UpdateGiftsButton(_.player.TimedGift);
    }

    /// <summary>
    /// Starts the prompt only when this is the only open window, the tutorial is finished and the
    /// spin count is below spin_prompt. Any pending prompt is stopped first, so only one countdown
    /// runs at a time.
    /// </summary>
    void HelpSpin()
    {
        if (@_.windowManager.GetOpenedWindowsCount() == 1 && _.player.TutorialFinished && (_.player.Spins < @_.gameModel.settings.global_settings.spin_prompt))
        {
            if (helpSpin != null)
            {
                StopCoroutine(helpSpin);
            }

            helpSpin = HelpSpinCo();

            StartCoroutine(helpSpin);
        }

    }

    /// <summary>
    /// Shows the hand over the spin button after five seconds, then clears the handle.
    /// </summary>
    IEnumerator HelpSpinCo()
    {
        yield return new WaitForSeconds(5f);

        GetComponent<TutorialGui>().ShowSpinHand(spinButton.gameObject);

        helpSpin = null;
    }

    /// <summary>
    /// With no PlayerData given, it fetches data from the server and initializes in the callback,
    /// so the screen fills in asynchronously.
    /// </summary>
    public void Init(PlayerData pd = null)
    {
        if (pd == null)
        {
            _.endpoints.GetPlayerData((PlayerData playerData) =>
            {
                Initialize(playerData);
            });
        }
        else
        {
            Initialize(pd);
        }
    }

    public void DestroyThorberOnEnter()
    {
        @_.windowManager.DisposeThrobberAndEnableInput();
    }

    void Initialize(PlayerData pd)
    {
        @_.player.playerData = pd;

        @_.petPrefab = @_.pets.getPrefab(@_.player.playerData.pet);
        GameObject pet = GameObject.Instantiate(@_.petPrefab);
        @_.petInstance = pet;
        // The false argument keeps the pet's local transform instead of preserving its world
        // position under the new parent.
        pet.transform.SetParent(petIslandContainer.pet.transform, false);
        pet.transform.localRotation = @_.petPrefab.transform.rotation;

        ShowClothes();
        
        @_.petInstance.GetComponent<PetInfo>().CheckAndSetPetDirt();

        // Creates the stats dictionary that every enqueue tween callback writes to, so those
        // callbacks expect Initialize to have run first.
        stats = new Dictionary<string, float>();

        foreach (System.Collections.Generic.KeyValuePair<string, PetMeter> kv in @_.player.playerData.meters)
        {
            stats[kv.Key] = kv.Value.value;
        }

        // GetChild(0) requires the injector to have at least one child. The fields rebound here
        // replace the serialized ones, so later tweens update the injected bar.
        SCBarContainer scBarContainer = scBarInjector.transform.GetChild(0).GetComponent<SCBarContainer>();

        if(scBarContainer != null)
        {
            starIcon = scBarContainer.starIcon;
            starLabel = scBarContainer.starLabel;
            softCurrency = scBarContainer.softCurrencyLabel;
            softCurrencyTime = scBarContainer.softCurrencyTimeLabel;

            // This indexer and those below require the meters to include softCurrency, food, play
            // and energy; a missing key throws KeyNotFoundException.
            softCurrency.text = @_.lockit.Get("number", @_.language, stats["softCurrency"]);
        }
        
        food.setValue(stats["food"]);
        // The pointers show the model's hungry and bored thresholds, not the current meter values.
        food.setPointerRotation(@_.gameModel.GetAnimationHungryProc());
        
        play.setValue(stats["play"]);
        play.setPointerRotation(@_.gameModel.GetAnimationBoredProc());

        energyLabel.text = stats["energy"] + "/" + @_.gameModel.max_spin_number;

        energyDescriptionLabel.text = string.Format("{0} {1}", @_.lockit.Get("main_energy_bar", @_.language, @_.gameModel.settings.wheel_settings.replenish_amount_spin), Utilities.mmss(@_.player.EnergyUpdate));

        // The energy meter is floored before drawing, so 4.8 draws as 4 even though the label
        // shows the raw value.
        setEnergyBar((int)Mathf.Floor(stats["energy"]));

        starLabel.text = (pd == null ? 0 : pd.stars).ToString();

        // Not enough energy for a spin puts the pet to sleep and switches to the sleep music;
        // wakeUpPet undoes this.
        if(@_.player.Energy < @_.gameModel.spin_cost)
        {
            @_.petInstance.GetComponent<Animator>().SetBool("Sleeping", true);
            @_.audioManager.playTrack("pet_sleep_music", 1f);
        }

        Chui.Util.GetEventHandlers(addEnergyButton).onClicked.Add( (ti) => {
            GameObject window = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftShop);
            window.GetComponent<GiftShop>().openingMethod = "energyBarButton";
            window.GetComponent<GiftShop>().ShowShop(false);

            return true;
        });

        // Customizing is only offered when the spawned pet has PetInfo.
        if (pet.GetComponent<PetInfo>() != null)
        {
                customize.SetEnabled(true);
                customize.SetClickListener((ti) => {
                    @_.windowManager.CloseWindow(this);
                    @_.windowManager.OpenWindow(@_.WindowsCatalogue.chooseClothesWindow);
                });
        }
        else
        {
            customize.SetEnabled(false);
        }

        shopButton.SetClickListener((ti) => {
             GoToShop();
        });

        settings.SetClickListener((ti) => {
            @_.windowManager.OpenWindow(@_.WindowsCatalogue.settingsPopup);
        });

        SetShopNotificationValue();

        // These hooks on the open window entry hide the tutorial and spin hands while another
        // window is on top and bring them back when it closes. HelpSpin re-checks that this is the
        // only open window.
        @_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.miniGameWindow).OnAnotherWindowOpen = (string obj) => {
            HideTutorialHand();
            HideSpinHand();
        };

        @_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.miniGameWindow).OnAnotherWindowClose = (string obj) => {
            ShowTutorialHand();
            HelpSpin();
        };

        HelpSpin();

        // "Blende" add and remove toggle the gui root through OnBlendeAdded and OnBlendeRemoved.
        @_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.miniGameWindow).OnBlendeAdded = () =>
        {
            OnBlendeAdded();
        };

        @_.windowManager.GetOpenedWindowClass(@_.WindowsCatalogue.miniGameWindow).OnBlendeRemoved = () =>
        {
            OnBlendeRemoved();
        };

        petButton.SetClickListener((ti) => {
            @_.audioManager.playAudio("Button_Select_a_pet_mono", false, 1f);
            OpenRanking();
        });

        if (cheatButton != null)
        {
            cheatButton.gameObject.SetActive(false);
        }

        UpdateGiftsButton(_.player.playerData.timedGift);

        Chui.Util.GetEventHandlers(gifts).onClicked.Set((ti) =>
        {
            GoToGiftShop();
            return true;
        });

        if (HelloSupported())
        {
            _.endpoints.ShouldSayHello((ShouldSayHelloResponse res) =>
            {
                if (_.player != null
                    && _.player.TutorialFinished
                    && res.shouldSayHello
                    )
                {
                    SayHello();
                }
            });
        }
    }

    public void HideCheat()
    {
        if (cheatButton != null)
        {
            cheatButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lowercases the spoken message and tests each speech key as a substring. Keys are not
    /// lowercased, and only the first match in list order gets a reply because of the break.
    /// </summary>
    public void OnSpoken(string message)
    {
        foreach (var pair in @_.gameModel.speech.texts)
        {
            if (message.ToLower().Contains(pair.key))
            {
                talkButton.gameObject.SetActive(false);
                talkCloud.SetActive(true);
                talkText.text = @_.lockit.Get(pair.response, @_.language);
                // HideSpeechCloud hides the cloud again after five seconds.
                StartCoroutine(HideSpeechCloud());

                _.endpoints.SayHello((PlayerData pd) => {
                    _.UpdatePlayerData(pd);
                });

                break;
            }
        }
    }

    public PetButton talkButton;

    public GameObject talkCloud;

    public PetTextContent talkText;

    public IEnumerator HideSpeechCloud()
    {
        talkButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(5f);
        talkCloud.SetActive(false);
    }

    private void GoToGiftShop()
    {
        @_.audioManager.playAudio("Button_regular", false, 1f);
        
        @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftShop);
    }

    /// <summary>
    /// Does nothing when the gift data or the gifts object is null. Otherwise it sets the
    /// animator's Active flag, shows the "open" label when a gift is ready and refreshes the
    /// countdown.
    /// </summary>
    private void UpdateGiftsButton(PlayerData.TimedGift tg)
    {
        if (tg != null && gifts != null)
        {
            Animator animator = gifts.GetComponentInChildren<Animator>(true);
            if (animator != null)
            {
                animator.SetBool("Active", tg.hasGift);
            }

            if (tg.hasGift)
            {
                gifts.GetComponentInChildren<PetTextContent>().text = @_.lockit.Get("open", @_.language);
            }

            UpdateGiftTime(tg);
        }
    }

    /// <summary>
    /// Writes the countdown only while no gift is ready, so the "open" label set by
    /// UpdateGiftsButton stays in place.
    /// </summary>
    void UpdateGiftTime(PlayerData.TimedGift tg)
    {
        if (!tg.hasGift)
        {
            gifts.GetComponentInChildren<PetTextContent>().text = isGiftGrayscaled ? "" : (Utilities.SecondsToCuteDate(tg.secondsLeft));
        }
    }

    public void OnSpinStart()
    {

    }

    /// <summary>
    /// Each finished spin restarts the idle spin prompt under the usual conditions.
    /// </summary>
    public void OnSpinEnd()
    {
        HelpSpin();
    }

    /// <summary>
    /// Stops a pending prompt before hiding the hand, so the coroutine cannot reshow it.
    /// </summary>
    void HideSpinHand()
    {
        if (helpSpin != null)
        {
            StopCoroutine(helpSpin);
        }

        GetComponent<TutorialGui>().HideSpinHand();
    }

    /// <summary>
    /// The new-pet hand is shown only when this is the only open window, and only if that tutorial
    /// component was added.
    /// </summary>
    void ShowTutorialHand()
    {
        if (@_.windowManager.GetOpenedWindowsCount() == 1)
        {
            NewPetTutorial newPetTutorial = GetComponent<NewPetTutorial>();

            if (newPetTutorial != null)
            {
                newPetTutorial.ShowHand();
            }
        }
    }

    void HideTutorialHand()
    {
        NewPetTutorial newPetTutorial = GetComponent<NewPetTutorial>();

        if (newPetTutorial != null)
        {
            newPetTutorial.HideHand();
        }
    }

    void OnBlendeAdded()
    {
        gui.SetActive(false);
    }

    /// <summary>
    /// The gift button is refreshed on return because gift state may have changed while the gui was
    /// hidden.
    /// </summary>
    void OnBlendeRemoved()
    {
        gui.SetActive(true);

        UpdateGiftsButton(_.player.playerData.timedGift);
    }

    /// <summary>
    /// The badge is shown only when the inbox count is positive; zero or negative hides it.
    /// </summary>
    public void RefreshNotifications()
    {
        @_.endpoints.GetInboxSize((int size) =>
        {
            if (size > 0)
            {
                notifications.gameObject.SetActive(true);
            }
            else
            {
                notifications.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Allowed after the tutorial or at its OpenShopHelper step. The button is disabled straight
    /// away so repeated taps cannot start several transitions while the data request is pending.
    /// </summary>
    public void GoToShop()
    {
        if (_.player.TutorialFinished || _.tutorialStep == MiniGameTutorial.TutorialEnum.OpenShopHelper)
        {
            shopButton.isDisabled = true;


            @_.endpoints.GetPlayerData((PlayerData pd) => {

                @_.audioManager.playAudio("Button_Shop_appears", false, 1f);

                // Unparents the pet container before this window closes, so the container can be
                // handed to the closet.
                petIslandContainer.transform.parent = null;

                @_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow));

                // The shop opens on whichever category UpgradeShopValues reports as upgradable.
                Closet.ClosetCategories categorieToOpen = UpgradeShopValues.Instance.getCategoryWithPossibleUpgrade();

                GameObject closetWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.closetWindow);

                Closet c = closetWindow.GetComponent<Closet>();

                c.InitWithShop(petIslandContainer.gameObject, categorieToOpen);

                NewPetTutorial newPetTutorial = GetComponent<NewPetTutorial>();

                if (newPetTutorial != null)
                {
                    newPetTutorial.OnClosetOpen();
                }

            });
        }
    }

    public void OpenRanking()
    {
        GameObject rankingMenuWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.rankingMenu);

        rankingMenuWindow.GetComponent<RankingMenu>().Init("minigame");
    }

    /// <summary>
    /// Blocks touch until the data arrives, stores it through _.UpdatePlayerData, and then moves
    /// the pet container into the closet's pet view in the same way GoToShop does.
    /// </summary>
    public void GoToMyPets()
    {
        @_.BlockTouch();

        @_.endpoints.GetPlayerData((PlayerData pd) => {

            _.UpdatePlayerData(pd);

            @_.audioManager.playTrack("pet_ingame_music_final", 1f);

            petIslandContainer.transform.parent = null;

            @_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow));

            GameObject closetWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.closetWindow);

            Closet c = closetWindow.GetComponent<Closet>();

            c.InitWithMyPets(petIslandContainer.gameObject);

            NewPetTutorial newPetTutorial = GetComponent<NewPetTutorial>();

            if (newPetTutorial != null)
            {
                newPetTutorial.OnClosetOpen();
            }
        });
    }

    /// <summary>
    /// The badge counts purchasable shop items plus one when the next pet can be unlocked; for
    /// example, 2 items and an unlockable pet show "3". A total of zero hides the badge's parent.
    /// </summary>
    public void SetShopNotificationValue()
    {
        if (this.menu !=null)
        {
            this.menu.RefreshNotifications();
        }

        int availableCount = UpgradeShopValues.Instance.getNumberOfItemsAvaibleToBuy();

        if (@_.player.canUnlockNextPet())
        {
            availableCount++;
        }
        
        if (availableCount > 0)
        {
            shopNotifications.text = availableCount.ToString();
            shopNotifications.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            shopNotifications.transform.parent.gameObject.SetActive(false);
        }

        // The ranking badge's parent is hidden on every call.
        rankingNotification.transform.parent.gameObject.SetActive(false);

        // NewPetTutorial is added only once and is given the shop button and hand it points at.
        // Other methods look it up with GetComponent and skip it when absent.
        if (@_.player.isSecondPetUnlockable())
        {
            if (this.gameObject.GetComponent<NewPetTutorial>() == null)
            {
                NewPetTutorial t = this.gameObject.AddComponent<NewPetTutorial>();

                t.shopButton = shopButton.gameObject;

                t.hand = hand;
            }
        }
    }

    void ShowClothes()
    {
        PetInfo pi = @_.petInstance.GetComponent<PetInfo>();

        if (pi != null)
        {
            pi.SetClothes(-1, -1, -1);

            pi.SetMiniGameIsland(-1);

            pi.SetThingy(-1);

            pi.SetSkin(0);
        }
    }

    public void EnableShopButton(bool enable)
    {
        shopButton.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Sets both the button's disabled flag and its collider, so the button looks disabled and also
    /// stops receiving hits.
    /// </summary>
    public void EnablePetButton(bool enable)
    {
        petButton.isDisabled = !enable;
        petButton.GetComponent<BoxCollider>().enabled = enable;
    }

    /// <summary>
    /// The callback runs only after the shop trail has finished and been destroyed; at that point
    /// the shop animation is hidden again. The shop button is hidden while the animation plays.
    /// </summary>
    public void ShopTrail(System.Action callback)
    {
        if (shopTrail != null)
        {
            ShowTrail(shopTrail, () =>
            {
                callback();

                shopAnimation.SetActive(false);
            });
        }

        if (shopAnimation != null)
        {
            EnableShopButton(false);
            shopAnimation.SetActive(true);
        }
    }

    /// <summary>
    /// Each call spawns a new trail under the splines root. FinishSpline destroys it once its trail
    /// and particles have died out.
    /// </summary>
    void ShowTrail(Spline spline, System.Action callback = null)
    {
        GameObject trailEffect = GameObject.Instantiate(spline.trailPrefab);
        trailEffect.transform.SetParent(splines.transform, false);

        BezierController bc = trailEffect.GetComponent<BezierController>();

        if (bc == null)
        {
            throw new System.Exception("Trail effects must have BezierController component");
        }

        bc.bezierCurve = spline.curve;

        // Stopping before Play resets the controller to the start of the assigned curve.
        bc.Stop();

        bc.Play(() =>
        {
            FinishSpline(bc, callback);
        });
    }

    /// <summary>
    /// The trail is shown only for increases. The tween is queued under the "food" key, and each
    /// step stores the value in stats and redraws the gauge.
    /// </summary>
    public void enqueueFood(float start, float end, float delay, float time)
    {
        if (foodTrail != null && end > start)
        {
            ShowTrail(foodTrail);
        }

        LabelTween food = new LabelTween()
        {
            delay = delay,
            time = time,
            start = start,
            end = end,
            curve = statCurve,
            callback = (float value) =>
            {
                stats["food"] = value;
                this.food.setValue(value);
            }
        };

        // The max sound depends only on the target value, so a tween from 100 to 100 also plays
        // it.
        if (end >= 100f)
        {
            @_.audioManager.playAudio("Food_max", false, 1f);
        }

        @_.tweener.enqueue("food", food);
        
        if(@_.petInstance != null)
        {
            @_.petInstance.GetComponent<PetInfo>().CheckAndSetPetDirt();
        }
    }

    public void wakeUpPet()
    {
        @_.petInstance.GetComponent<PetInfo>().StopSleeping();
        @_.audioManager.playTrack("pet_ingame_music_final", 1f);

        if (this.wheel.IsWheeling==false)
        {
            this.spinButton.SetDisabled(false);
        }
    }

    public void enqueuePlay(float start, float end, float delay, float time)
    {
        if (funTrail != null && end > start)
        {
            ShowTrail(funTrail);
        }
        
        LabelTween play = new LabelTween()
        {
            delay = delay,
            time = time,
            start = start,
            end = end,
            curve = statCurve,
            callback = (float value) =>
            {
                stats["play"] = value;
                this.play.setValue(stats["play"]);
            }
        };

        if (end >= 100f)
        {
            @_.audioManager.playAudio("Hapiness_max", false, 1f);
        }

        @_.tweener.enqueue("play", play);
        
        if(@_.petInstance != null)
        {
            @_.petInstance.GetComponent<PetInfo>().CheckAndSetPetDirt();
        }
    }

    /// <summary>
    /// The cast makes this a float division; with a maximum of 10 spins, a value of 5 gives
    /// Lerp(57.7, 2, 0.5) = 29.85 degrees.
    /// </summary>
    void setEnergyBar(int value)
    {
        energyBarObj.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(energyBarHigh, energyBarLow, (float)value / @_.gameModel.max_spin_number));
    }

    /// <summary>
    /// Queues two tweens with the same timing: the label count and the bar angle. Increases play
    /// the main particles and a trail, and any other change plays the decrease particles.
    /// </summary>
    public void enqueueEnergy(float start, float end, float delay, float time)
    {
        if (energyTrail != null && end > start)
        {
            ShowTrail(energyTrail);
        }
        
        LabelTween energy = new LabelTween()
        {
            delay = delay,
            time = time,
            start = start,
            end = end,
            curve = statCurve,
            callback = (float value) =>
            {
                stats["energy"] = value;
                this.energyLabel.text = value + "/" + @_.gameModel.max_spin_number;
            }
        };

        // The angles use the same mapping as setEnergyBar, but without flooring, so fractional
        // energy gives in-between angles.
        float endAngle = Mathf.Lerp(energyBarHigh, energyBarLow, end / @_.gameModel.max_spin_number);
        float startAngle = Mathf.Lerp(energyBarHigh, energyBarLow, start / @_.gameModel.max_spin_number);

        AngleTween energyBar = new AngleTween()
        {
            delay = delay,
            time = time,
            start = startAngle,
            end = endAngle,
            curve = statCurve,
            callback = (float value) =>
            {
                this.energyBarObj.transform.localEulerAngles = new Vector3(0f, 0f, value);
            }
        };

        @_.tweener.enqueue("energyBar", energyBar);
        @_.tweener.enqueue("energy", energy);

        if (end > start)
        {
            energyBarObj.GetComponent<EnergyBarFx>().StarMainParticles();
        }
        else
        {
            energyBarObj.GetComponent<EnergyBarFx>().StarDecreaseParticles();
        }
    }

    /// <summary>
    /// The ints become float tween bounds, so the label shows the float ToString of each step.
    /// </summary>
    public void enqueueStar(int start, int end, float delay, float time)
    {
        if (starTrail != null && end > start)
        {
            ShowTrail(starTrail);
        }

        LabelTween stars = new LabelTween()
        {
            delay = delay,
            time = time,
            start = start,
            end = end,
            curve = statCurve,
            callback = (float value) =>
            {
                this.starLabel.text = value.ToString();
            }
        };

        @_.tweener.enqueue("starsNumber", stars);
    }

    /// <summary>
    /// playEffect lets callers suppress the coin trail; updatePlayerData passes its showTrails flag
    /// here.
    /// </summary>
    public void enqueueSoftCurrency(float start, float end, float delay, float time, bool playEffect = true)
    {
        if (playEffect && coinTrail != null && end > start)
        {
            ShowTrail(coinTrail);
        }

        LabelTween softCurrency = new LabelTween()
        {
            delay = delay,
            time = time,
            start = start,
            end = end,
            curve = statCurve,
            callback = (float value) =>
            {
                stats["softCurrency"] = value;
                this.softCurrency.text = @_.lockit.Get("number", @_.language, value);
            }
        };

        @_.tweener.enqueue("softCurrency", softCurrency);
    }

    void FinishSpline(BezierController spline, System.Action callback = null)
    {
        StartCoroutine(FinishSplineCo(spline, callback));
    }

    /// <summary>
    /// Waits out the trail's fade time, then polls every second until no child particle system is
    /// alive. The object is destroyed before the callback runs.
    /// </summary>
    IEnumerator FinishSplineCo(BezierController spline, System.Action callback)
    {
        TrailRenderer tr = spline.gameObject.GetComponentInChildren<TrailRenderer>();

        if (tr != null && tr.time > 0)
        {
            yield return new WaitForSeconds(tr.time);
        }

        ParticleSystem[] particles = spline.gameObject.GetComponentsInChildren<ParticleSystem>();
        bool isFinished = true;

        do
        {
            isFinished = true;

            foreach (ParticleSystem ps in particles)
            {
                if (ps.IsAlive())
                {
                    isFinished = false;
                }
            }

            if (!isFinished)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        while (!isFinished);

        GameObject.Destroy(spline.gameObject);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Deducts the spin cost and animates the drop over half a second; for example, energy 5 with a
    /// cost of 1 tweens from 5 to 4 and plays the decrease particles.
    /// </summary>
    public void takeEnergy()
    {
        float oldEnergy = @_.player.Energy;

        @_.player.Energy -= @_.gameModel.spin_cost;

        enqueueEnergy(oldEnergy, @_.player.Energy, 0.0f, 0.5f);
    }

    /// <summary>
    /// Compares each held value with the incoming data and queues a half-second tween from old to
    /// new for each one that changed. The held data is replaced only after these comparisons,
    /// because they read the old values.
    /// </summary>
    public void updatePlayerData(PlayerData playerData, bool showTrails = true)
    {
        if (_.player.Food != playerData.Food)
        {
            enqueueFood(_.player.Food, playerData.meters["food"].value, 0.0f, 0.5f);
        }

        if (_.player.Play != playerData.Play)
        {
            enqueuePlay(_.player.Play, playerData.meters["play"].value, 0.0f, 0.5f);
        }

        if (_.player.Energy != playerData.Energy)
        {
            enqueueEnergy(_.player.Energy, playerData.meters["energy"].value, 0.0f, 0.5f);
        }

        if (_.player.SoftCurrency != playerData.SoftCurrency)
        {
            enqueueSoftCurrency(_.player.SoftCurrency, playerData.SoftCurrency, 0.0f, 0.5f, showTrails);
        }

        if (_.player.playerData.stars != playerData.stars)
        {
            enqueueStar(_.player.playerData.stars, playerData.stars, 0.0f, 0.5f);
        }

        // Wakes the pet when the stored energy is below a spin's cost and the incoming energy is
        // at least that cost.
        if (@_.player.Energy < @_.gameModel.spin_cost && playerData.meters["energy"].value >= @_.gameModel.spin_cost)
        {

            wakeUpPet();
        }
        
        @_.player.playerData = playerData;
        // Re-enables the refresh requests in Update.
        isPlayerDataAcknowledged = true;

        UpdateGiftsButton(playerData.timedGift);

        UpdatePet();
    }

    private void UpdatePet()
    {
        PetInfo pi = @_.petInstance.GetComponent<PetInfo>();

        pi.SetClothes(-1, -1, -1);
    }

    void Update()
    {
        if (@_.player.playerData != null)
        {
            if (@_.player.FoodUpdate > 0.0f)
            {
                @_.player.FoodUpdate = Mathf.Max(0.0f, @_.player.FoodUpdate - Time.deltaTime);
            }

            if (@_.player.EnergyUpdate > 0.0f)
            {
                @_.player.EnergyUpdate = Mathf.Max(0.0f, @_.player.EnergyUpdate - Time.deltaTime);
            }

            if (@_.player.PlayUpdate > 0.0f)
            {
                @_.player.PlayUpdate = Mathf.Max(0.0f, @_.player.PlayUpdate - Time.deltaTime);
            }

            if (_.player.ClothesDestructionUpdate > 0)
            {
                _.player.ClothesDestructionUpdate = Mathf.Max(0.0f, _.player.ClothesDestructionUpdate - Time.deltaTime);
            }

            if (@_.Sad && @_.player.SoftCurrencyUpdate > 0)
            {
                _.player.SoftCurrencyUpdate = Mathf.Max(0.0f, _.player.SoftCurrencyUpdate - Time.deltaTime);
            }

            // When any of the food, play or energy timers reaches zero, one data request is sent;
            // the flag then blocks further requests until updatePlayerData runs.
            if (isPlayerDataAcknowledged)
            {
                if (@_.player.FoodUpdate <= 0.0f
                    || @_.player.PlayUpdate <= 0.0f
                    || @_.player.EnergyUpdate <= 0.0f)
                {
                    @_.endpoints.GetPlayerData(pd => this.updatePlayerData(pd));
                    isPlayerDataAcknowledged = false;
                }

                // This second trigger needs @_.Sad, a positive soft-currency balance and an
                // expired soft-currency timer.
                if (@_.Sad
                    && @_.player.SoftCurrency > 0
                    && @_.player.SoftCurrencyUpdate <= 0)
                {
                    @_.endpoints.GetPlayerData(pd => this.updatePlayerData(pd));
                    isPlayerDataAcknowledged = false;
                }
            }

            // Rebuilt every frame, so the energy countdown shown as mm:ss stays current.
            if (@_.lockit != null)
            {
                energyDescriptionLabel.text = string.Format("{0} {1}", @_.lockit.Get("main_energy_bar", @_.language, @_.gameModel.settings.wheel_settings.replenish_amount_spin), Utilities.mmss(@_.player.EnergyUpdate));
            }

            if (softCurrencyTime != null)
            {
                softCurrencyTime.text = _.player.ClothesDestruction.ToString();
            }

            // Requires playerData.timedGift to be non-null.
            UpdateGiftTime(_.player.playerData.timedGift);
        }
    }

    public void AnimateTransitionToParty(int playerId, float money)
    {
        @_.windowManager.cloudTransition.MakeCloudTransitions(1.3f, 0f, 0.1f, () =>
        {
        }, () =>
        {
            // Opens the party window in the second transition callback and passes the player id
            // and money on to it.
            GameObject partyWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.partyWindow);
            partyWindow.GetComponent<PartyWindow>().Init(playerId, money);
        }, () =>
        {
        });
    }

    public void AnimateTransitionFromParty(float money)
    {
        StartCoroutine(OpenWindowAfterParty(money));
    }

    /// <summary>
    /// Hides the gui and blocks touch for half a second before the reward popup appears, then
    /// enables touch and points the tutorial hand at the claim button.
    /// </summary>
    private IEnumerator OpenWindowAfterParty(float money)
    {
        @_.BlockTouch();
        OnBlendeAdded();

        yield return new WaitForSeconds(0.5f);

        RewardModalPopup windowPopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.RewardModalPopup).GetComponent<RewardModalPopup>();

        @_.EnableTouch();

        GetComponent<TutorialGui>().ShowHandLeftPoint(windowPopup.claimButton.gameObject);

        // When the tutorial is finished and @_.fb.IsLoggedIn is true, the popup offers a share
        // button as well; its stats are sent before and after sharing. Casting money to int drops
        // the fraction, so 12.7 shows as 12.
        if (@_.player.TutorialFinished && @_.fb.IsLoggedIn)
        {
            windowPopup.SetUp(
                new RewardInformation[]
                {
                    new RewardInformation((int)money, RewardType.SC)
                },
                RewardModalPopup.ButtonMode.TwoButtonsFB,
                () =>
                {
                    @_.windowManager.CloseWindow(windowPopup);
                },
                () =>
                {
                    @_.endpoints.SendStat("partyShareStart");

                    @_.fb.Share(
                        @_.lockit.Get("fp_share_party_name", @_.language),
                        @_.lockit.Get("fp_share_party_description", @_.language),
                        @_.lockit.Get("fp_share_party_caption", @_.language),
                        () =>
                        {
                            @_.endpoints.SendStat("partyShareEnd");
                            @_.windowManager.CloseWindow(windowPopup);
                        }
                    );
                }
            );
        }
        else
        {
            windowPopup.SetUp(
                new RewardInformation[]
                {
                    new RewardInformation((int)money, RewardType.SC)
                },
                RewardModalPopup.ButtonMode.OneButton,
                () =>
                {
                    @_.windowManager.CloseWindow(windowPopup);

                    // Only the one-button path notifies MiniGameTutorial that the party has ended.
                    MiniGameTutorial t = GetComponent<MiniGameTutorial>();

                    if (t != null) t.OnPartyEnd();
                }
            );
        }
    }
    
    public void HideGui()
    {
        gui.SetActive(false);
    }
    
    public void ShowWheel()
    {
    }

    public void ShowConfetti()
    {
        confettiLoop.SetActive(true);
        confettiLeft.SetActive(true);
        confettiRight.SetActive(true);
    }

    /// <summary>
    /// Turning off looping lets the loop emitter run out; the coroutine then tears all three
    /// emitters down.
    /// </summary>
    public void EndConfetti()
    {
        confettiLoop.GetComponent<ParticleSystem>().loop = false;

        StartCoroutine(EndConfettiCo());
    }

    /// <summary>
    /// Checks once a second and only deactivates the objects after all three particle systems have
    /// died. A one-second wait also follows the final check.
    /// </summary>
    IEnumerator EndConfettiCo()
    {
        bool finished = false;

        while (!finished)
        {
            bool loopAlive = confettiLoop.GetComponent<ParticleSystem>().IsAlive();
            bool leftAlive = confettiLeft.GetComponent<ParticleSystem>().IsAlive();
            bool rightAlive = confettiRight.GetComponent<ParticleSystem>().IsAlive();

            finished = !(loopAlive || leftAlive || rightAlive);
            yield return new WaitForSeconds(1f);
        }

        confettiLoop.SetActive(false);
        confettiLeft.SetActive(false);
        confettiRight.SetActive(false);
    }

    public void ShowRateUsPopup()
    {
        StartCoroutine(ShowRateUsPopupCo());
    }

    private IEnumerator ShowRateUsPopupCo()
    {
        yield return new WaitForSeconds(0.5f);
        @_.windowManager.OpenWindow(@_.WindowsCatalogue.rateUsPopup);
    }

    public void AnimatePetAfterPurchase()
    {
        StartCoroutine(AnimatePet());
    }

    /// <summary>
    /// Touch is blocked for 1.25 seconds before the Happy trigger fires.
    /// </summary>
    private IEnumerator AnimatePet()
    {
        @_.windowManager.cloudTransition.EnableTouchInput(false);

        yield return new WaitForSeconds(1.25f);

        @_.windowManager.cloudTransition.EnableTouchInput(true);

        @_.petInstance.GetComponent<Animator>().SetTrigger("Happy");

        if (!@_.player.IsGameRated())
        {
            // The rate-us popup is offered only at exactly 4 or 9 bought items, and only while the
            // game is unrated.
            if ((@_.player.GetBoughtItemsCount() == 4 || @_.player.GetBoughtItemsCount() == 9))
            {
                StartCoroutine(ShowRateUs());
            }
        }
    }

    private IEnumerator ShowRateUs()
    {
        // Waits for the happy clip to finish and closes an open upgrade shop before opening the
        // popup.
        yield return new WaitForSeconds(@_.HappyClip.length);

        GameObject upgradeShop = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.upgradeShopWindow);

        if (upgradeShop != null)
        {
            upgradeShop.gameObject.GetComponent<UpgradeShop>().CloseMe("");
        }

        @_.windowManager.OpenWindow(@_.WindowsCatalogue.rateUsPopup);
    }

    /// <summary>
    /// Displayed meter values by name, copied from PlayerData.meters in Initialize and overwritten
    /// by each tween step.
    /// </summary>
    Dictionary<string, float> stats;
}
