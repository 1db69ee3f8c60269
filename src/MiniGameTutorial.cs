/*
 * Drives a step-by-step mini-game tutorial as a state machine whose current state is the shared
 * _.tutorialStep, advanced through ChangeStep. Other game code calls the public On* hooks (spin
 * start and end, coins end, shop, pet tap, food, name, party), and each hook acts only when the
 * step matches the state it expects, then moves to the next step and changes the HUD. HUD pieces
 * are hidden at first and revealed as steps progress, while a "blende" window and TutorialGui
 * point hands at the control to use next. Coroutines wait for animations, asset bundle loading and
 * idle time before moving on, and the component destroys itself once the tutorial is finished or
 * skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chui;
using System;

public class MiniGameTutorial : MonoBehaviour
{
    public GameObject funBar;
    public GameObject scBar;
    public GameObject foodBar;
    public GameObject menu;
    public GameObject petButton;
    public GameObject blackButton;
    public GameObject energyBar;
    public GameObject gameWheel;
    public GameObject shopButton;
    public GameObject spinButton;
    public GameObject pet;
    public GameObject petAndIsland;
    public GameObject swipeCollider;
    public AnimationClip playClip;
    public AnimationClip swipeClip;
    public GameObject buttonEnergy;
    public GameObject glaskuCatcher;
    public GameObject giftsButton;

    /// <summary>
    /// The single tutorial window on screen; ShowTutorialWindow and ShowTutorialWindow2 close any
    /// previous one before opening a new one, so at most one is tracked at a time.
    /// </summary>
    GameObject tutorialWindow = null;
    /// <summary>
    /// Window returned by opening the blende window, used for highlights and hands; ShowBlende
    /// opens it only while this is null, so repeated calls reuse the same window.
    /// </summary>
    GameObject blende = null;

    /// <summary>
    /// The running HelpSpinCo, kept so that HelpSpin can stop a pending helper before starting
    /// another; HelpSpinCo sets it back to null when it finishes.
    /// </summary>
    IEnumerator helpSpin = null;

    public PetButton skipTutorial;

    public static string TUTORIAL_NAME = "MiniGameTutorial";

    /// <summary>
    /// The declaration order matters: Start compares steps with &gt;=, so moving or inserting
    /// values changes which HUD pieces are restored on load.
    /// </summary>
    public enum TutorialEnum
    {
        Start,
        ShowFunBar,
        ShowTapPetHelper,
        PettingStarted,
        PettingEnded,
        WaitForTutorialBundle,
        TutorialBundleLoaded,
        StartSpin1,
        EndSpin1,
        StartSpin2,
        EndSpin2,
        StartSpin3,
        EndSpin3,
        StartSpin4,
        EndSpin4,
        StartSpin5,
        EndSpin5,
        ShowFoodHelper,
        StartSpin6,
        EndSpin6,
        OpenShopHelper,
        ShopOpened,
        ItemBought,
        ShopClosed,
        ShowNamePopup,
        NameChosen,
        StartSpin7,
        EndSpin7,
        PartyHelperPopup,
        PartyPopup,
        PartyStarted,
        PartyEnded,
        ShowGift,
        GiftShopOpened,
        GiftOpened,
        CloseGiftShop,
        StartSpin8,
        EndSpin8,
        StartSpin9,
        EndSpin9,
        StartSpin10,
        EndSpin10,
        ShowBCHelper,
        BCStep1,
        BCStep2,
        BCStep3,
        FinishTutorial,
        ClaimReward,
        WaitForBundle,
        BundleLoaded
    }

    /// <summary>
    /// Saved anchors of the glaskuCatcher widget, in the order left, right, top, bottom, each as a
    /// relative/offset pair; filled by CacheAnchors and read back by RestoreAnchors.
    /// </summary>
    private float[] anchors = new float[8];

    public static string BC_TUTORIAL = "SendPetTutorial";

    void Start()
    {
        Debug.Log("Tutorial");
        // Destroy(this) removes only this component, not its GameObject, so the HUD stays as it is
        // and no further tutorial hooks respond.
        if (_.player.playerData.tutorialFinished)
        {
            Destroy(this);
            return;
        }
        // Set replaces any earlier click handler, so skipping always runs through OnSkipTutorial.
        skipTutorial.OnClicked.Set((TouchInfo ti) => { StartCoroutine(OnSkipTutorial()); return true; });
        // tutorial
        if (_.tutorialStep == TutorialEnum.Start)
        {
            Hide();
            ShowSCBar();
            ChangeStep(TutorialEnum.ShowFunBar);
            _.EnableTouch();
            ShowFunBar();
            ShowBlende();
            blende.GetComponent<TutorialGui>().Highlight(funBar);
            blende.GetComponent<TutorialGui>().ShowHandLeftPoint(funBar);
            ShowTutorialWindow2(
                _.lockit.Get("tutorial.step2.title", _.language),
                _.lockit.Get("tutorial.step2.description", _.language),
                _.lockit.Get("tutorial.step2.button", _.language)
            );
            TutorialWindow tw = tutorialWindow.GetComponent<TutorialWindow>();
            tw.SetLow();
            // Pressing the window's button moves to the tap-pet step: it enables the swipe
            // collider, stretches the glaskuCatcher over its parent and points a tap hand at the
            // pet.
            tw.button.OnClicked.Set(delegate (TouchInfo ti)
            {
                swipeCollider.SetActive(true);
                ChangeStep(TutorialEnum.ShowTapPetHelper);
                ResizeGlaskuCatcher();
                blende.GetComponent<TutorialGui>().HideHands();
                blende.GetComponent<TutorialGui>().HighlightPet();
                blende.GetComponent<TutorialGui>().ShowHandTap(petAndIsland);
                ShowTutorialWindow(
                    _.lockit.Get("tutorial.step3.title", _.language), 
                    _.lockit.Get("tutorial.step3.description", _.language)
                );
                tutorialWindow.GetComponent<TutorialWindow>().SetLow();
                return true;
            }
            );
        }
        else if(_.tutorialStep >= TutorialEnum.PartyStarted)
        {
            Hide();
            ShowGameWheel();
            ShowEnergyBar();
            ShowSCBar();
            ShowFunBar();
            ShowFoodBar();
            ShowShopButton();
            ShowGifts();
            EnableSwipeCollider();
        }
        else if (_.tutorialStep >= TutorialEnum.ShopClosed)
        {
            Hide();
            ShowGameWheel();
            ShowEnergyBar();
            ShowSCBar();
            ShowFunBar();
            ShowFoodBar();
            ShowShopButton();
            if(_.tutorialStep == TutorialEnum.ShopClosed)
            {
                // Resuming exactly at ShopClosed moves straight on to the seventh spin.
                _.ChangeStep(TutorialEnum.StartSpin7);
            }
        }

    }

    /// <summary>
    /// Unity calls OnEnable every time the object is activated, and also before the first Start, so
    /// these branches handle returning to this window after the gift shop or the final step.
    /// </summary>
    private void OnEnable()
    {
        if (_.tutorialStep == TutorialEnum.CloseGiftShop)
        {
            Hide();
            ShowGameWheel();
            ShowEnergyBar();
            ShowSCBar();
            ShowFunBar();
            ShowFoodBar();
            ShowShopButton();
            ShowGifts();
            EnableSwipeCollider();
        }
        else if (_.tutorialStep == TutorialEnum.BCStep3)
        {
            ChangeStep(TutorialEnum.FinishTutorial);
            Show();
            SocialServisesHelper.UnlockAchievement(SocialServisesHelper.achievement_graduate);
            _.endpoints.FinishTutorial((PlayerData playerData) =>
            {
                _.UpdatePlayerData(playerData);
            }
            );
            GameObject rewardPopup = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.RewardModalPopup);
            if (rewardPopup != null)
            {
                // Add keeps the popup's own claim handlers, so claiming the reward also records
                // ClaimReward and opens the finish window.
                rewardPopup.GetComponent<RewardModalPopup>().claimButton.OnClicked.Add(
                    (TouchInfo ti) =>
                    {
                        _.ChangeStep(TutorialEnum.ClaimReward);
                        ShowFinishWindow();

                        return false;
                    }
                );
            } else {
                ShowFinishWindow();
            }

            
        }
    }

    /// <summary>
    /// Skip path: if the main bundle is not loaded yet, it covers the screen with clouds, blocks
    /// touch and polls once per frame until loading ends, then ends the tutorial.
    /// </summary>
    IEnumerator OnSkipTutorial()
    {
        
        if (!_.assetBundle.IsLoaded)
        {
            _.windowManager.cloudTransition.ShowClouds();
            _.BlockTouch();
            GameObject abp = _.windowManager.OpenWindow(_.WindowsCatalogue.assetBundlePopup);
            abp.GetComponent<AssetBundlePopup>().Init(new List<AssetBundleLoader>() {
                _.assetBundle.content
            });
            Utilities.MoveBeforeClouds(abp);
            while (!_.assetBundle.IsLoaded)
            {
                yield return null;
            }
            _.windowManager.CloseWindow(abp);
            _.EnableTouch();
            _.windowManager.cloudTransition.HideClouds();
        }
        // SkipTutorial runs right after this request is sent, not inside its callback, so the
        // local tutorial state is already finished before the server answers.
        _.endpoints.FinishTutorial((PlayerData playerData) =>
        {
            _.UpdatePlayerData(playerData);
        }
            );
            SkipTutorial();
    }

    /// <summary>
    /// Shows the finishing modal with confetti; closing it ends the confetti and, if a Facebook
    /// reward is in state "ready", claims it and shows the success popup, whose play and quit
    /// buttons both go on to WaitForBundle.
    /// </summary>
    private void ShowFinishWindow()
    {
        GameObject gmp = _.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup);
        ModalPopup mp = gmp.GetComponent<ModalPopup>();
        mp.Init(_.lockit.Get("tutorial.finish", _.language), () =>
        {
            GetComponent<MiniGameWindow>().EndConfetti();
            _.windowManager.CloseWindow(mp.gameObject);
            PlayerData.Reward fr = _.player.playerData.GetFacebookReward();
            if(fr != null && fr.state == "ready")
            {
                _.endpoints.ClaimFacebookReward((PlayerData pd) =>
                {
                    _.UpdatePlayerData(pd, true);
                    FbConnectSuccess popup = _.windowManager.OpenWindow(_.WindowsCatalogue.fbConnectSuccess).GetComponent<FbConnectSuccess>();
                    popup.playButton.OnClicked.Add((TouchInfo ti) => 
                    {
                        _.windowManager.CloseWindow(popup.gameObject);
                        StartCoroutine(this.WaitForBundle());
                        return true;
                    });
                    popup.quitButton.OnClicked.Add((TouchInfo ti) =>
                    {
                        _.windowManager.CloseWindow(popup.gameObject);
                        StartCoroutine(this.WaitForBundle());
                        return true;
                    });
                });                
            }
            else
            {
                // No ready reward, or none at all: go straight on to waiting for the bundle.
                StartCoroutine(this.WaitForBundle());
            }
        }, _.lockit.Get("tutorial.finish.header", _.language));
        GetComponent<MiniGameWindow>().ShowConfetti();
    }

    /// <summary>
    /// Final wait: sets WaitForBundle, shows the cloud-covered loading popup only while the main
    /// bundle is still loading, then sets BundleLoaded and removes this component.
    /// </summary>
    private IEnumerator WaitForBundle()
    {
        _.ChangeStep(TutorialEnum.WaitForBundle);
        if (!_.assetBundle.IsLoaded)
        {
            _.windowManager.cloudTransition.ShowClouds();
            _.BlockTouch();
            GameObject abp = _.windowManager.OpenWindow(_.WindowsCatalogue.assetBundlePopup);
            abp.GetComponent<AssetBundlePopup>().Init(new List<AssetBundleLoader>() {
                _.assetBundle.content
            });
            Utilities.MoveBeforeClouds(abp);
            while (!_.assetBundle.IsLoaded)
            {
                yield return null;
            }
            _.EnableTouch();
            _.windowManager.CloseWindow(abp);
            _.windowManager.cloudTransition.HideClouds();
        }
        _.ChangeStep(TutorialEnum.BundleLoaded);
        Destroy(this);
    }

    /// <summary>
    /// Restores the full HUD, enables touch, removes any hands, blende and tutorial window, and
    /// ends the tutorial locally.
    /// </summary>
    void SkipTutorial()
    {
        skipTutorial.gameObject.SetActive(false);
        Show();
        _.EnableTouch();
        if (GetComponent<TutorialGui>() != null)
        {
            GetComponent<TutorialGui>().Hide();
        }
        RemoveBlende();
        if (tutorialWindow != null)
        {
            _.windowManager.CloseWindow(tutorialWindow);
        }
        // Assigned directly, not through ChangeStep.
        _.tutorialStep = TutorialEnum.FinishTutorial;
        _.tutorialBeforeShop = false;
        Destroy(this);
    }

    void ShowBlende()
    {
        if (blende == null)
        {
            blende = _.windowManager.OpenWindow(_.WindowsCatalogue.blende);
        }
    }

    /// <summary>
    /// Only hides the blende's TutorialGui and drops the reference, so the next ShowBlende opens a
    /// new blende window.
    /// </summary>
    void RemoveBlende()
    {
        if (blende != null)
        {
            blende.GetComponent<TutorialGui>().Hide();
            blende = null;
        }
    }

    void ChangeStep(TutorialEnum step)
    {
        _.ChangeStep(step);
    }

    /// <summary>
    /// Moves from a waiting step to the next StartSpin step when the wheel starts, e.g. EndSpin7
    /// becomes StartSpin8 and ShowFoodHelper becomes StartSpin6; a step not listed here is left
    /// unchanged.
    /// </summary>
    public void OnSpinStart()
    {
        // First spin: the blende and step-one window from WaitForTutorialBundle are removed here;
        // the later branches only hide the helper hands on this object's TutorialGui.
        if (_.tutorialStep == TutorialEnum.TutorialBundleLoaded)
        {
            ChangeStep(TutorialEnum.StartSpin1);
            RemoveBlende();
            if (tutorialWindow != null)
            {
                _.windowManager.CloseWindow(tutorialWindow);
                tutorialWindow = null;
            }
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin1)
        {
            ChangeStep(TutorialEnum.StartSpin2);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin2)
        {
            ChangeStep(TutorialEnum.StartSpin3);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin3)
        {
            ChangeStep(TutorialEnum.StartSpin4);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin4)
        {
            ChangeStep(TutorialEnum.StartSpin5);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.NameChosen)
        {
            ChangeStep(TutorialEnum.StartSpin7);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.CloseGiftShop)
        {
            ChangeStep(TutorialEnum.StartSpin9);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin7)
        {
            ChangeStep(TutorialEnum.StartSpin8);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin8)
        {
            ChangeStep(TutorialEnum.StartSpin9);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.EndSpin9)
        {
            ChangeStep(TutorialEnum.StartSpin10);
            GetComponent<TutorialGui>().HideHands();
        }
        else if (_.tutorialStep == TutorialEnum.ShowFoodHelper)
        {
            ChangeStep(TutorialEnum.StartSpin6);
            GetComponent<TutorialGui>().HideHands();
        }
    }

    /// <summary>
    /// The two independent ifs turn StartSpin3 and StartSpin5 into their End steps without a
    /// spin-hand helper; the else-if chain then handles the other spins, and none of its conditions
    /// match EndSpin3 or EndSpin5.
    /// </summary>
    public void OnSpinEnd()
    {
        if (_.tutorialStep == TutorialEnum.StartSpin3)
        {
            ChangeStep(TutorialEnum.EndSpin3);
        }
        if (_.tutorialStep == TutorialEnum.StartSpin5)
        {
            ChangeStep(TutorialEnum.EndSpin5);
        }
        if (_.tutorialStep == TutorialEnum.StartSpin1)
        {
            ChangeStep(TutorialEnum.EndSpin1);
            HelpSpin(TutorialEnum.EndSpin1);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin2)
        {
            ChangeStep(TutorialEnum.EndSpin2);
            HelpSpin(TutorialEnum.EndSpin2);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin4)
        {
            ChangeStep(TutorialEnum.EndSpin4);
            HelpSpin(TutorialEnum.EndSpin4);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin6)
        {
            // After the sixth spin, touch stays blocked until OnCoinsEnd sees EndSpin6 and opens
            // the shop helper.
            ChangeStep(TutorialEnum.EndSpin6);
            _.BlockTouch();
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin7)
        {
            ChangeStep(TutorialEnum.EndSpin7);
            HelpSpin(TutorialEnum.EndSpin7);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin8)
        {
            ChangeStep(TutorialEnum.EndSpin8);
            HelpSpin(TutorialEnum.EndSpin8);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin9)
        {
            ChangeStep(TutorialEnum.EndSpin9);
            HelpSpin(TutorialEnum.EndSpin9);
        }
        else if (_.tutorialStep == TutorialEnum.StartSpin10)
        {
            ChangeStep(TutorialEnum.EndSpin10);
            HelpSpin(TutorialEnum.EndSpin10);
        }
    }

    /// <summary>
    /// Restarts the idle helper: any pending HelpSpinCo is stopped first, so at most one waits at a
    /// time, and the newest step is the one it checks.
    /// </summary>
    void HelpSpin(TutorialEnum step)
    {
        if (helpSpin != null)
        {
            StopCoroutine(helpSpin);
        }
        helpSpin = HelpSpinCo(step);
        StartCoroutine(helpSpin);
    }

    /// <summary>
    /// Waits 5 seconds, then one more second at a time while more than one window is open, and
    /// shows the spin hand only if the step is still the one passed in; for example, if the player
    /// starts the next spin after 3 seconds the step is already StartSpin2, so no hand appears.
    /// </summary>
    IEnumerator HelpSpinCo(TutorialEnum step)
    {
        yield return new WaitForSeconds(5);
        while (_.windowManager.GetOpenedWindowsCount() > 1)
        {
            yield return new WaitForSeconds(1);
        }
        if (_.tutorialStep == step)
        {
            GetComponent<TutorialGui>().ShowSpinHand(spinButton);
        }
        helpSpin = null;
    }

    /// <summary>
    /// Runs when the coin payout ends; only at EndSpin6 does it reveal the shop button, point at it
    /// and give touch back.
    /// </summary>
    public void OnCoinsEnd()
    {
        if (_.tutorialStep == TutorialEnum.EndSpin6)
        {
            ChangeStep(TutorialEnum.OpenShopHelper);
            ShowShopButton();
            ShowBlende();
            blende.GetComponent<TutorialGui>().Highlight(shopButton);
            blende.GetComponent<TutorialGui>().ShowHandRightPoint(shopButton);
            _.EnableTouch();
        }
    }

    /// <summary>
    /// Throws if the field is unassigned. The current anchors are cached before being overwritten,
    /// so AfterTap can later put the widget back where it was.
    /// </summary>
    private void ResizeGlaskuCatcher()
    {
        if (glaskuCatcher == null)
        {
            throw new Exception("Glasku catcher is not set in MiniGameTutorial component in MiniGameWindow.");
        }
        AnchoredWidget aw = glaskuCatcher.GetComponent<AnchoredWidget>();
        CacheAnchors(aw);
        // Relative 0 to 1 on both axes with zero offsets makes the widget fill its parent
        // completely.
        aw.leftAnchor.relative = 0.0f;
        aw.leftAnchor.offset = 0.0f;
        aw.rightAnchor.relative = 1.0f;
        aw.rightAnchor.offset = 0.0f;
        aw.topAnchor.relative = 1.0f;
        aw.topAnchor.offset = 0.0f;
        aw.bottomAnchor.relative = 0.0f;
        aw.bottomAnchor.offset = 0.0f;
    }

    private void CacheAnchors(AnchoredWidget aw)
    {
        anchors[0] = aw.leftAnchor.relative;
        anchors[1] = aw.leftAnchor.offset;
        anchors[2] = aw.rightAnchor.relative;
        anchors[3] = aw.rightAnchor.offset;
        anchors[4] = aw.topAnchor.relative;
        anchors[5] = aw.topAnchor.offset;
        anchors[6] = aw.bottomAnchor.relative;
        anchors[7] = aw.bottomAnchor.offset;
    }

    private void RestoreAnchors(AnchoredWidget aw)
    {
        aw.leftAnchor.relative = anchors[0];
        aw.leftAnchor.offset = anchors[1];
        aw.rightAnchor.relative = anchors[2];
        aw.rightAnchor.offset = anchors[3];
        aw.topAnchor.relative = anchors[4];
        aw.topAnchor.offset = anchors[5];
        aw.bottomAnchor.relative = anchors[6];
        aw.bottomAnchor.offset = anchors[7];
    }

    /// <summary>
    /// Outside the OpenShopHelper step, opening the shop cancels any pending spin helper and hides
    /// the spin hand.
    /// </summary>
    public void OnShopOpened()
    {
        if (_.tutorialStep == TutorialEnum.OpenShopHelper)
        {
            ChangeStep(TutorialEnum.ShopOpened);
            HelpBuy();
        }
        else
        {
            if (helpSpin != null)
            {
                StopCoroutine(helpSpin);
            }
            GetComponent<TutorialGui>().HideSpinHand();
        }
    }

    /// <summary>
    /// Points at the icon of the first item in the first upgrade row and disables the shop's quit
    /// button; nothing happens if the upgrade shop window is not open.
    /// </summary>
    private void HelpBuy()
    {
        GameObject upgradeShop = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.upgradeShopWindow);
        if (upgradeShop != null)
        {
            // Reads index 0 of both lists, so the shop needs at least one row with at least one
            // item.
            GameObject item = upgradeShop.GetComponent<UpgradeShop>().upgradeRows[0].upgradesParents[0];
            UpgradeItem ui = item.GetComponentInChildren<UpgradeItem>();
            TutorialGui tg = upgradeShop.GetComponent<TutorialGui>();
            tg.ShowHandLeftPoint(ui.icon);
            upgradeShop.GetComponent<UpgradeShop>().quitButton.SetEnabled(false);
        }
    }

    /// <summary>
    /// After the shop closes, a blende that is still referenced has its hand refreshed.
    /// </summary>
    public void OnShopClosed()
    {
        if (blende != null)
        {
            blende.GetComponent<TutorialGui>().RefreshHand();
        }
    }

    /// <summary>
    /// Acts only at ShowTapPetHelper; touch stays blocked until AfterTap has waited for the pet
    /// animation.
    /// </summary>
    public void OnTapPet(string action)
    {
        if (_.tutorialStep == TutorialEnum.ShowTapPetHelper)
        {
            ChangeStep(TutorialEnum.PettingStarted);
            _.BlockTouch();
            CloseTutorialWindow();
            blende.GetComponent<TutorialGui>().HideHands();
            StartCoroutine(AfterTap(action));
        }
    }

    /// <summary>
    /// Waits the length of the clip that matches the action, with no wait for any other action
    /// string, then restores the catcher anchors, hides the blende GUI and starts loading the
    /// tutorial bundle.
    /// </summary>
    private IEnumerator AfterTap(string action)
    {
        if (action == "play")
        {
            yield return new WaitForSeconds(playClip.length);
        }
        else if (action == "swipe")
        {
            yield return new WaitForSeconds(swipeClip.length);
        }
        ChangeStep(TutorialEnum.PettingEnded);
        if (glaskuCatcher != null)
        {
            AnchoredWidget aw = glaskuCatcher.GetComponent<AnchoredWidget>();
            if (aw != null)
            {
                RestoreAnchors(aw);
            }
        }
        // The blende reference is kept, so the ShowBlende call in WaitForTutorialBundle reuses
        // this window instead of opening a new one.
        blende.GetComponent<TutorialGui>().Hide();
        _.EnableTouch();
        StartCoroutine(WaitForTutorialBundle());
    }

    /// <summary>
    /// Shows the small loading popup only if the tutorial bundle is not ready, polls each frame,
    /// waits one extra frame after loading, then preloads contest assets and points the player at
    /// the spin button.
    /// </summary>
    private IEnumerator WaitForTutorialBundle()
    {
        ChangeStep(TutorialEnum.WaitForTutorialBundle);
        GameObject abs = null;
        if (!_.assetBundle.tutorial.IsLoaded)
        {
            abs = _.windowManager.OpenWindow(_.WindowsCatalogue.assetBundleSmall);
            abs.GetComponent<AssetBundlePopup>().Init(new List<AssetBundleLoader>() {
                _.assetBundle.tutorial
            });
        }
            
        while (!_.assetBundle.tutorial.IsLoaded)
        {
            yield return null; 
        }
        yield return null;

        PreloadTutorialClothes();

        ChangeStep(TutorialEnum.TutorialBundleLoaded);
        if (abs != null)
        {
            _.windowManager.CloseWindow(abs);
        }

        ShowBlende();
        ShowGameWheel();
        blende.GetComponent<TutorialGui>().Highlight(spinButton);
        blende.GetComponent<TutorialGui>().ShowHandLeftPoint(spinButton);
        ShowTutorialWindow(_.lockit.Get("tutorial.step1.title", _.language), _.lockit.Get("tutorial.step1.description", _.language));
        tutorialWindow.GetComponent<TutorialWindow>().SetHigh();
    }

    /// <summary>
    /// Pairs petListContest[i] with clothesForBc[i], so clothesForBc needs at least as many entries
    /// as petListContest; each listed clothing id is preloaded in that pet's version.
    /// </summary>
    private void PreloadTutorialClothes()
    {
        for (int i = 0; i < TutorialRespones.petListContest.Count; ++i)
        {
            string petId = TutorialRespones.petListContest[i];
            ClothesModel clothesModel = TutorialRespones.clothesForBc[i];
            int[] ids = clothesModel.getClothesForBC();
            foreach (int item in ids)
            {
                SharedItemsCollection.Instance.getItemByUniqueID(item)
                    .PreloadVersionForPet(petId);
            }
        }

        // Also loads the theme asset of the contest that the generated beauty-contest response
        // refers to.
        BeautyContestResponse beautyContestResponse = TutorialRespones.GenerateBeautyContestResponse();
        BeautyContestModel.Contest beautyContestModel = _.gameModel.
            beautycontest.GetContestByModelId(beautyContestResponse.modelId);
        _.assetBundle.LoadAsset<GameObject>(beautyContestModel.theme, true);
    }

    private void CloseTutorialWindow()
    {
        if (tutorialWindow != null)
        {
            _.windowManager.CloseWindow(tutorialWindow);
            tutorialWindow = null;
        }
    }

    private void OnFocus(KeyboardInput ki)
    {
        TutorialGui tg = GetComponent<TutorialGui>();
        tg.HideHands();
    }

    /// <summary>
    /// If the choose-name popup is open when the keyboard loses focus, the hand goes back to the
    /// popup's accept button.
    /// </summary>
    private void OnDefocus(KeyboardInput ki)
    {
        GameObject cnp = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.chooseNamePopup);
        if (cnp != null)
        {
            ChooseNamePopup cnpc = cnp.GetComponent<ChooseNamePopup>();
            TutorialGui tg = GetComponent<TutorialGui>();
            tg.ShowHandLeftPoint(cnpc.acceptButton.gameObject);
        }
    }

    /// <summary>
    /// After a name is chosen, the spin-hand helper starts, with NameChosen as its expected step.
    /// </summary>
    public void OnNameChosen()
    {
        if (_.tutorialStep == TutorialEnum.ShowNamePopup)
        {
            ChangeStep(TutorialEnum.NameChosen);
            HelpSpin(TutorialEnum.NameChosen);
        }
    }

    /// <summary>
    /// Only at EndSpin5 does this show the food helper; cb runs only after the player presses the
    /// window's button, so at any other step this method never calls cb.
    /// </summary>
    public void OnFood(Action cb)
    {
        if (_.tutorialStep == TutorialEnum.EndSpin5)
        {
            ChangeStep(TutorialEnum.ShowFoodHelper);
            ShowFoodBar();
            ShowBlende();
            blende.GetComponent<TutorialGui>().Highlight(foodBar);
            blende.GetComponent<TutorialGui>().ShowHandRightPoint(foodBar);
            ShowTutorialWindow2(
                _.lockit.Get("tutorial.step6.title", _.language),
                _.lockit.Get("tutorial.step6.description", _.language),
                _.lockit.Get("tutorial.step6.button", _.language)
            );
            TutorialWindow tw = tutorialWindow.GetComponent<TutorialWindow>();
            tw.SetLow();
            tw.button.OnClicked.Set(delegate(TouchInfo ti)
            {
                blende.GetComponent<TutorialGui>().HideHands();
                CloseTutorialWindow();
                blende.GetComponent<TutorialGui>().Hide();
                // Triggers the pet's eat animation before the caller's callback runs, then starts
                // the spin helper for ShowFoodHelper.
                pet.GetComponentInChildren<Animator>().SetTrigger("EatAction");
                cb();
                HelpSpin(TutorialEnum.ShowFoodHelper);
                return true;
            });
        }
    }

    /// <summary>
    /// Only at EndSpin8; the window's button starts the tutorial party and, once it has started,
    /// points at the first button of the party selector if that window is open.
    /// </summary>
    public void OnParty()
    {
        if (_.tutorialStep == TutorialEnum.EndSpin8)
        {
            ChangeStep(TutorialEnum.PartyHelperPopup);
            ShowTutorialWindow2(
                _.lockit.Get("tutorial.step5.title", _.language),
                _.lockit.Get("tutorial.step5.description", _.language),
                _.lockit.Get("tutorial.step5.button", _.language)
            );
            TutorialWindow tw = tutorialWindow.GetComponent<TutorialWindow>();
            tw.button.OnClicked.Set(delegate(TouchInfo ti)
            {
                CloseTutorialWindow();
                ChangeStep(TutorialEnum.PartyPopup);
                PartyStarter ps = new PartyStarter();
                ps.StartTutorialParty(() => 
                {
                    GameObject playerPopup = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.playerPartySelector);
                    if (playerPopup != null)
                    {
                        PlayerPartySelector pps = playerPopup.GetComponent<PlayerPartySelector>();
                        TutorialGui tg = playerPopup.GetComponent<TutorialGui>();
                        tg.ShowHandLeftPoint(pps.getFirstButtonToParty());
                    }
                });
                return true;              
            }
            );
        }
    }

    /// <summary>
    /// Records that the party began, but only when the party popup step is current.
    /// </summary>
    public void OnPartyStarted()
    {
        if (_.tutorialStep == TutorialEnum.PartyPopup)
        {
            ChangeStep(TutorialEnum.PartyStarted);
        }
    }

    /// <summary>
    /// Logs the step every time, but acts only at PartyEnded, pointing at the gifts button with the
    /// blende.
    /// </summary>
    public void OnPartyEnd()
    {
        Debug.LogError("OnPartyEnd "+_.tutorialStep);
        if (_.tutorialStep == TutorialEnum.PartyEnded)
        {
            _.ChangeStep(TutorialEnum.ShowGift);
            ShowBlende();
            blende.GetComponent<TutorialGui>().Highlight(giftsButton);
            blende.GetComponent<TutorialGui>().ShowHandRightPoint(giftsButton);
        }
    }

    /// <summary>
    /// Closes the current tutorial window and opens the plain variant with its text set directly.
    /// </summary>
    private void ShowTutorialWindow(string title, string desc)
    {
        if (tutorialWindow != null)
        {
            _.windowManager.CloseWindow(tutorialWindow);
        }
        tutorialWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.tutorialWindow);
        TutorialWindow tw = tutorialWindow.GetComponent<TutorialWindow>();
        tw.title.text = title;
        tw.description.text = desc;
    }

    /// <summary>
    /// Same as ShowTutorialWindow, but opens the variant with a button; callers then attach their
    /// click handler with Set.
    /// </summary>
    private void ShowTutorialWindow2(string title, string desc, string button)
    {
        if (tutorialWindow != null)
        {
            _.windowManager.CloseWindow(tutorialWindow);
        }
        tutorialWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.tutorialWindow2);
        TutorialWindow tw = tutorialWindow.GetComponent<TutorialWindow>();
        tw.Init(title, desc, button);
    }

    void Update()
    {
    }

    public void Hide()
    {
        Show(false);
    }

    /// <summary>
    /// Toggles the HUD as one unit; blackButton and petAndIsland are not touched. If the SC bar's
    /// Injector has no instance yet, it is revalidated so its add button can be reached.
    /// </summary>
    public void Show(bool value = true)
    {
        ShowFunBar(value);
        ShowSCBar(value);
        ShowFoodBar(value);
        ShowMenu(value);
        ShowPetButton(value);
        ShowEnergyBar(value);
        ShowGameWheel(value);
        ShowShopButton(value);
        Injector scbInjector = scBar.GetComponent<Injector>();
        if (scbInjector.Instance == null)
        {
            scbInjector.Revalidate();
        }
        SCBarContainer sCBarContainer = scbInjector.Instance.GetComponent<SCBarContainer>();
        Button addButton = sCBarContainer.addButton;
        // Toggles only the add button's collider, so it stays visible but stops taking touches
        // when value is false.
        addButton.GetComponent<AnchoredWidget>().isColliderEnabled = value;
        swipeCollider.SetActive(value);
        buttonEnergy.SetActive(value);
        giftsButton.SetActive(value);
    }

    public void ShowGifts(bool value = true)
    {
        if (giftsButton != null)
        {
            giftsButton.SetActive(value);
        }
    }

    /// <summary>
    /// Each Show* helper skips an unassigned field, so a HUD piece left empty in the inspector is
    /// simply ignored.
    /// </summary>
    public void ShowFunBar(bool value = true)
    {
        if (funBar != null)
        {
            funBar.SetActive(value);
        }
    }

    public void ShowSCBar(bool value = true)
    {
        if (scBar != null)
        {
            scBar.SetActive(value);
        }
    }

    public void ShowFoodBar(bool value = true)
    {
        if (foodBar != null)
        {
            foodBar.SetActive(value);
        }
    }

    public void ShowMenu(bool value = true)
    {
        if (menu != null)
        {
            menu.SetActive(value);
        }
    }

    public void ShowPetButton(bool value = true)
    {
        if (petButton != null)
        {
            petButton.SetActive(value);
        }
    }

    public void ShowBlackButton(bool value = true)
    {
        if (blackButton != null)
        {
            blackButton.SetActive(value);
        }
    }

    public void ShowEnergyBar(bool value = true)
    {
        if (energyBar != null)
        {
            energyBar.SetActive(value);
        }
    }

    public void ShowGameWheel(bool value = true)
    {
        if (gameWheel != null)
        {
            gameWheel.SetActive(value);
        }
    }

    public void ShowShopButton(bool value = true)
    {
        if (shopButton != null)
        {
            shopButton.SetActive(value);
        }
    }

    public void EnableSwipeCollider(bool value = true)
    {
        if (swipeCollider != null)
        {
            swipeCollider.SetActive(value);
        }
    }
}
