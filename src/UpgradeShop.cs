/*
 * Drives the upgrade shop window, which is either fully shown or half hidden, with the hidden flag
 * held in a static field that outlives the window. Init copies the half-hidden state from
 * ShareItemChooser, binds each row to one PetUpgrades value and refreshes the rows twice: once now
 * and again after fresh player data arrives. CloseMe is also called by the window manager with the
 * name of whichever window opens next, and it picks a close animation from that name. In
 * half-hidden mode a SnapScroll is enabled after a delay, and it turns row input off and back on
 * around scrolling.
 */
using System;
using UnityEngine;

public class UpgradeShop : MonoBehaviour
{

    public Button quitButton;
    public Button halfHideButton;
    public string overridenPet;

    private string pet;
    private ClothesModel clothes;

    public UpgradeRow[] upgradeRows;

    public enum PetUpgrades { Head, Body, Legs, Thingy, Island,None, Skin }

    public SnapScroll scroll;
    /// <summary>
    /// Static, so the state carries over between openings. Only the final branch of CloseMe resets
    /// it to false.
    /// </summary>
    private static bool _isHidden = false;
    public static bool isHidden
    {
        get
        {
            return _isHidden;
        }
        set
        {
            _isHidden = value;
        }
    }

    public static bool WhatWasTheState()
    {
        return isHidden;
    }

    void Start()
    {
        quitButton.SetClickListener((Chui.TouchInfo ti) =>
        {
            CloseMe();
        });
        halfHideButton.SetClickListener((Chui.TouchInfo ti) =>
        {
            HideAnimation(!isHidden);
        });
        // Scrolling stays off until half-hidden mode enables it through SetUpScroll.
        scroll.enabled = false;

    }

    public void Init(string pet, ClothesModel clothes)
    {
        this.pet = pet;
        this.clothes = clothes;

        // Opening any other window calls CloseMe with that window's name.
        _.windowManager.GetOpenedWindowClass(_.WindowsCatalogue.upgradeShopWindow).OnAnotherWindowOpen = (string windowString) =>
        {
            CloseMe(windowString);
        };
        // The trigger is chosen from ShareItemChooser's flag before isHidden is copied from it, so
        // both flags agree afterwards. vFlip mirrors the toggle button's graphic while hidden.
        GetComponent<Animator>().SetTrigger(ShareItemChooser.isHidden ? "showHalf" : "ShowFull");
        isHidden = ShareItemChooser.isHidden;
        halfHideButton.GetComponentInChildren<Chui.QuadContent>().vFlip = isHidden;
        // Row index i is cast to PetUpgrades, so the order of upgradeRows must follow the enum
        // order Head, Body, Legs, Thingy, Island, None, Skin.
        for (int i = 0; i < upgradeRows.Length; i++)
        {
            upgradeRows[i].SetPartResponsible((PetUpgrades)i, this, pet, clothes);
            upgradeRows[i].UpdateItemsState((PetUpgrades)i, pet, clothes);
        }

        _.endpoints.GetPlayerData((PlayerData playerData) =>
                {
                    _.UpdatePlayerData(playerData, true);
                    UpdateRowsState();
                });

        // Invoke looks the method up by its string name, so renaming SetUpScroll breaks this call
        // without any compile error.
        if (isHidden)
            Invoke("SetUpScroll", 0.5f);

    }

    public void UpdateRowsState()
    {
        for (int i = 0; i < upgradeRows.Length; i++)
        {
            upgradeRows[i].UpdateItemsState((PetUpgrades)i, pet, clothes);
        }
    }

    /// <summary>
    /// The default empty name falls into the final branch, which is a full close.
    /// </summary>
    public void CloseMe(string openedWindowName = "")
    {

        // MenuMenu closes quickly at speed 2.5 after 0.25 s, AddSCWindow leaves the shop open, and
        // ShareItemChooser closes after 0.75 s while keeping both hidden flags as they are.
        if (openedWindowName.Equals("MenuMenu"))
        {

            GetComponent<Animator>().SetFloat("speed", 2.5f);
            ShowMiniGameButton(true);
            GetComponent<Animator>().SetTrigger(isHidden?"hideHalf":"HideFull");
            Invoke("CloseWindow", 0.25f);
        }
        else if(openedWindowName.Equals("AddSCWindow"))
        {
            return;
        }
        else if (openedWindowName.Equals("ShareItemChooser"))
        {

            GetComponent<Animator>().SetTrigger(isHidden?"hideHalf":"HideFull");
            Invoke("CloseWindow", 0.75f);
        }
        else
        {
            // A plain close resets both static flags, so the next opening starts fully shown.
            isHidden = false;
            ShareItemChooser.isHidden = false;
            scroll.enabled = false;
            CloseWindow();

            ShowMiniGameButton(true);
            // If the mini-game window has a tutorial, the tutorial is told that the shop closed.
            GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
            if (miniGameWindow != null)
            {
                MiniGameTutorial tutorialWindow = miniGameWindow.GetComponent<MiniGameTutorial>();
                if (tutorialWindow != null)
                {
                    tutorialWindow.OnShopClosed();
                }
            }
        }

    }


    public void CloseWindow()
    {
        _.windowManager.CloseWindow(this.gameObject);
    }

    private void ShowMiniGameButton(bool enable)
    {
        GameObject miniGameWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
        if (miniGameWindow != null)
        {
            MiniGameWindow window = miniGameWindow.GetComponent<MiniGameWindow>();
            window.EnableShopButton(enable);
        }
    }

    /// <summary>
    /// Hiding when already hidden returns before the vFlip update. Hiding enables the scroll and
    /// sets its bounds 0.5 s later, while showing disables the scroll immediately.
    /// </summary>
    public void HideAnimation(bool hide)
    {
        if (hide)
        {
            if (isHidden)
                return;
            isHidden = true;
            scroll.enabled = true;
            GetComponent<Animator>().SetTrigger("hide");

            Invoke("SetUpScroll", 0.5f);
        }
        else
        {
            isHidden = false;
            scroll.enabled = false;
            GetComponent<Animator>().SetTrigger("show");
        }
        halfHideButton.GetComponentInChildren<Chui.QuadContent>().vFlip = isHidden;
    }

    public void FullHideAnimation()
    {
        GetComponent<Animator>().SetTrigger("HideFull");
    }


    private Animator getMainMenuWheelAnimator()
    {
        return _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().wheel.GetComponent<Animator>();

    }

    public void SetUpScroll()
    {
        scroll.enabled = true;
        setScrollBounds();
    }

    /// <summary>
    /// Null entries in upgradeRows are skipped.
    /// </summary>
    public void EnableRowsInput(bool enable)
    {
        for (int i = 0; i < upgradeRows.Length; i++)
        {
            if (upgradeRows[i] != null)
                upgradeRows[i].enableButtonsInRow(enable);
        }
    }

    /// <summary>
    /// The clip is matched by the exact name "HideHalf". If the controller has no such clip, the
    /// result is 0.
    /// </summary>
    public float GetHalfHideAniamtionLenght()
    {
        RuntimeAnimatorController rac = GetComponent<Animator>().runtimeAnimatorController;
        AnimationClip ac = Array.Find<AnimationClip>(rac.animationClips, x => x.name == "HideHalf");
        if (ac == null)
        {
            return 0f;
        }
        return ac.length;
    }

    /// <summary>
    /// Needs at least one row, because the first row's height is used as the scroll step. The
    /// factor 1/lossyScale.x undoes world scaling, so a scale of 0.5 gives 2. The first callback
    /// disables row buttons and the second re-enables them.
    /// </summary>
    private void setScrollBounds()
    {
        GameObject[] rows = new GameObject[upgradeRows.Length];
        for (int i = 0; i < upgradeRows.Length; i++)
        {
            rows[i] = upgradeRows[i].gameObject;
        }


        scroll.Init(upgradeRows[0].GetComponent<Chui.AnchoredWidget>().Height, rows, 1f / transform.lossyScale.x, () => { EnableRowsInput(false); }, () => { EnableRowsInput(true); });

    }
}

public static class PetUpgradesExtensions
{
    /// <summary>
    /// Matching ignores case, so "legs" returns Legs. Any unmatched string, including "None", falls
    /// back to Body.
    /// </summary>
    public static UpgradeShop.PetUpgrades fromString(this UpgradeShop.PetUpgrades p, string fromString)
    {
        if (fromString.ToUpper() == "BODY")
            return UpgradeShop.PetUpgrades.Body;

        if (fromString.ToUpper() == "HEAD")
            return UpgradeShop.PetUpgrades.Head;

        if (fromString.ToUpper() == "ISLAND")
            return UpgradeShop.PetUpgrades.Island;

        if (fromString.ToUpper() == "THINGY")
            return UpgradeShop.PetUpgrades.Thingy;

        if (fromString.ToUpper() == "LEGS")
            return UpgradeShop.PetUpgrades.Legs;

        if (fromString.ToUpper() == "SKIN")
            return UpgradeShop.PetUpgrades.Skin;

        return UpgradeShop.PetUpgrades.Body;
    }
}
