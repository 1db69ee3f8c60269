/*
 * Builds the gift shop screen. Start instantiates the timed, soft-currency and premium gift cards
 * and the coin and energy pack cards, and adds clothes cards only after the tutorial. It then
 * sizes the gift, coin and energy containers to their children and wires the back and rewarded-ads
 * buttons. During the tutorial it advances steps and points the overlay at the timed gift or the
 * back button. ShowShop sets a scroll target that is either jumped to or approached in Update,
 * which also refreshes the new-cards countdown every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GiftShop : MonoBehaviour {
    public GameObject back;

    public GameObject container;
    public GameObject cardsContainer;
    public GameObject giftsContainer;
    public GameObject coinsContainer;
    public GameObject energyContainer;
    public GameObject timedGiftPrefab;
    public GameObject scGiftPrefab;
    public GameObject hcGiftPrefab;
    public GameObject coinsCard;
    public GameObject energyCard;
    public Chui.DragListener dragListener;
    public Chui.Scroll scroll;
    PetTextContent starLabel;
    PetTextContent softCurrency;
    public Chui.Injector scBarInjector;
    public string openingMethod;

    // Use this for initialization
    void Start () {
        // Each gift card gets the shared drag listener, and its click handler ignores taps while a
        // drag has started. SetParent with false keeps local values, and the position is then
        // zeroed before the layouts below are revalidated.
        GameObject myTimedCard = GameObject.Instantiate(timedGiftPrefab);
        myTimedCard.GetComponent<TimedCard>().dragListener = dragListener;
        myTimedCard.transform.SetParent(giftsContainer.transform, false);
        myTimedCard.transform.localPosition = Vector3.zero;

        GameObject mySCCard = GameObject.Instantiate(scGiftPrefab);
        mySCCard.GetComponent<ScCard>().dragListener = dragListener;
        mySCCard.transform.SetParent(giftsContainer.transform, false);
        mySCCard.transform.localPosition = Vector3.zero;

        GameObject myHCCard = GameObject.Instantiate(hcGiftPrefab);
        myHCCard.GetComponent<HcCard>().dragListener = dragListener;
        myHCCard.transform.SetParent(giftsContainer.transform, false);
        myHCCard.transform.localPosition = Vector3.zero;

        // InitShop must run before the coin and energy containers are revalidated and measured
        // below, because it adds their children. InitCards may add clothes cards later, inside the
        // GetShopCards response, after this measuring has already run.
        InitShop();
        InitCards();

        // Each layout is revalidated before ComputeHeight, so child positions are up to date when
        // they are measured.
        giftsContainer.GetComponent<Chui.PackLayout>().Revalidate();
        giftsContainer.GetComponent<Chui.Widget>().Height = ComputeHeight(giftsContainer);
        coinsContainer.GetComponent<Chui.PackLayout>().Revalidate();
        coinsContainer.GetComponent<Chui.AnchoredWidget>().Revalidate();
        coinsContainer.GetComponent<Chui.Widget>().Height = ComputeHeight(coinsContainer);
        energyContainer.GetComponent<Chui.PackLayout>().Revalidate();
        energyContainer.GetComponent<Chui.AnchoredWidget>().Revalidate();
        energyContainer.GetComponent<Chui.Widget>().Height = ComputeHeight(energyContainer);



        // Closes the shop. At the CloseGiftShop tutorial step it also hides the mini-game window's
        // gifts object and closes the blende overlay.
        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
        {
            @_.windowManager.CloseWindow(gameObject);

            if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.CloseGiftShop )
            {
                GameObject miniGameWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow);
                MiniGameWindow miniGameWindowcmp = miniGameWindow.GetComponent<MiniGameWindow>();
                miniGameWindowcmp.gifts.SetActive(false);
                @_.windowManager.CloseWindow(@_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende));
            }

            return true;
        };

        Chui.Util.GetEventHandlers(back).onClicked.Add(callback);

        SCBarContainer scBar = scBarInjector.GetComponentInChildren<SCBarContainer>();

        // The labels are cached only when the injected bar is present, and they are filled with
        // the current coins and stars.
        if (scBar!=null)
        {
            this.starLabel = scBar.starLabel;
            softCurrency = scBar.softCurrencyLabel;
            softCurrency.text = @_.lockit.Get("number", @_.language, @_.player.SoftCurrency);
            starLabel.text = @_.player.playerData.stars + "";
        }

        // At the ShowGift tutorial step, the timed gift gets fixed tutorial content and the step
        // moves to GiftShopOpened. The overlay is brought to the front and pointed at the timed
        // card, and TimedCard's tap then moves the step on to GiftOpened.
        if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.ShowGift)
        {
            @_.player.TimedGift.gift = TutorialRespones.GetTutorialGiftContent();
            @_.ChangeStep(MiniGameTutorial.TutorialEnum.GiftShopOpened);

            GameObject blende = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende);
            @_.windowManager.MoveToFront(blende);
            TutorialGui tutorialGui = blende.GetComponent<TutorialGui>();
            tutorialGui.Highlight(myTimedCard);
            tutorialGui.ShowHandRightPoint(myTimedCard);

        }

        commercialMidText.text = @_.lockit.Get("commercial_reward", @_.language, @_.gameModel.settings.global_settings.commercial_energy.ToString());
        commercialBottomText.text = @_.lockit.Get("commercial_limit", @_.language, @_.gameModel.settings.global_settings.commercials_per_day.ToString());

        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate adsCallback = (Chui.TouchInfo ti) =>
        {
            // The daily limit counts commercials recorded in player data plus those counted by the
            // purchase manager. With 2 recorded, 1 counted and a limit of 3, the sum 3 is not
            // below 3, so the limit popup opens instead.
            if (@_.player.playerData.watchedCommercials.Count + @_.purchaseManager.watchedCommercials < @_.gameModel.settings.global_settings.commercials_per_day) {
                @_.purchaseManager.ShowCommercial();
            }
            else
            {
                GameObject modalPopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modalPopup);
                var modalPopupComponent = modalPopup.GetComponent<ModalPopup>();
                modalPopupComponent.Init(@_.lockit.Get("commercial_limit_reached", @_.language));
            }
            return true;
        };

        Chui.Util.GetEventHandlers(rewardedAds).onClicked.Add(adsCallback);
    }

    /// <summary>
    /// When secondsToNewCards is zero or less, fresh cards are fetched and player data updated
    /// before SetCards builds them; otherwise the cached cards are built at once. During the
    /// tutorial, the cards header and container are hidden and the gifts header gets both anchors
    /// untargeted at relative 1.
    /// </summary>
    void InitCards()
    {
        if (@_.player.TutorialFinished)
        {
            if(@_.player.playerData.secondsToNewCards <= 0)
            {
                @_.endpoints.GetShopCards(pd =>
                {
                    @_.UpdatePlayerData(pd, true);
                    SetCards();
                });
            } else
            {
                SetCards();
            }
        }
        else
        {
            cardsHeader.SetActive(false);
            cardsContainer.SetActive(false);
            giftsHeader.GetComponent<Chui.AnchoredWidget>().topAnchor.target = null;
            giftsHeader.GetComponent<Chui.AnchoredWidget>().topAnchor.relative = 1;
            giftsHeader.GetComponent<Chui.AnchoredWidget>().bottomAnchor.target = null;
            giftsHeader.GetComponent<Chui.AnchoredWidget>().bottomAnchor.relative = 1;
            giftsHeader.GetComponent<Chui.AnchoredWidget>().Revalidate();
        }
    }

    /// <summary>
    /// Creates one ClothesCard per entry in the player's cards dictionary, initialised with the
    /// entry key. Existing children of cardsContainer are not removed here.
    /// </summary>
    void SetCards()
    {
        foreach (KeyValuePair<string, PlayerData.Card> card in @_.player.playerData.cards)
        {
            GameObject myCard = GameObject.Instantiate(clothesCardPrefab);

            myCard.transform.SetParent(cardsContainer.transform, false);
            myCard.transform.localPosition = Vector3.zero;
            myCard.GetComponent<ClothesCard>().Init(card.Key);
            myCard.GetComponent<ClothesCard>().dragListener = dragListener;
        }
    }

    /// <summary>
    /// Runs each time the shop is enabled, the first time included. At the GiftOpened step it moves
    /// to CloseGiftShop, opens the overlay and points it at back, whose handler from Start then
    /// finishes that step.
    /// </summary>
    void OnEnable()
    {
        if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.GiftOpened)
        {
            @_.ChangeStep(MiniGameTutorial.TutorialEnum.CloseGiftShop);
            GameObject blende = @_.windowManager.OpenWindow(@_.WindowsCatalogue.blende);
            TutorialGui tutorialGui = blende.GetComponent<TutorialGui>();
            tutorialGui.RestoreWidgets();
            tutorialGui.HideHands();
            tutorialGui.Highlight(back);
            tutorialGui.ShowHandLeftPoint(back);
        }
    }

    private bool animate = false;
    private Vector3 target;
    public GameObject clothesCardPrefab;

    /// <summary>
    /// The target keeps the current x and z and sets y to 3345. Without animation the scroll jumps
    /// there at once; with animation, Update approaches it while touch stays blocked.
    /// </summary>
    public void ShowShop(bool withAnimation = false)
    {
        Vector3 oldPos = scroll.content.GetLocalPosition();
        target = new Vector3(oldPos.x, 3345, oldPos.z);        
        if (withAnimation)
        {
            animate = true;
            @_.BlockTouch();
        }
        else
        {
            scroll.SetLocalScrollPosition(target, true);
        }
    }

    public PetTextContent newCardsTime;
    public GameObject cardsHeader;
    public GameObject giftsHeader;
    void InitShop()
    {
        List<package> coinsPacks = @_.gameModel.settings.shop_packs.getSoftCurrencyPacks();
        List<package> energyPacks = @_.gameModel.settings.shop_packs.getEnergyPacks();

        List<ShopPackItem> shopList = new List<ShopPackItem>();

        foreach(package pack in coinsPacks)
        {
            if (pack.realProduct != null)
            {
                GameObject myCard = GameObject.Instantiate(coinsCard);

                myCard.transform.SetParent(coinsContainer.transform, false);
                myCard.transform.localPosition = Vector3.zero;
                myCard.GetComponent<ShopCard>().Init(pack, dragListener);
            }
        }
        foreach (package pack in energyPacks)
        {
            if (pack.realProduct != null)
            {
                GameObject myCard = GameObject.Instantiate(energyCard);

                myCard.transform.SetParent(energyContainer.transform, false);
                myCard.transform.localPosition = Vector3.zero;
                myCard.GetComponent<ShopCard>().Init(pack, dragListener);
            }
        }
    }

    // calculate height for container
    private float ComputeHeight(GameObject container)
    {
        // Only active children with a Widget are measured. Each spans y minus height·pivot.y to y
        // plus height·pivot.y; for example, y 100, height 40 and pivot.y 0.5 span 80 to 120. The
        // result is the highest top minus the lowest bottom, and with no such child it is negative
        // infinity.
        float minY = Mathf.Infinity;
        float maxY = Mathf.NegativeInfinity;

        Transform transform = container.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            Chui.Widget childWidget = child.GetComponent<Chui.Widget>();
            if (childWidget == null || !child.activeSelf)
            {
                continue;
            }

            float lo = childWidget.GetLocalPosition().y - childWidget.Height * childWidget.pivot.y;
            if (lo < minY)
            {
                minY = lo;
            }

            float hi = childWidget.GetLocalPosition().y + childWidget.Height * childWidget.pivot.y;
            if (hi > maxY)
            {
                maxY = hi;
            }
        }

        return maxY - minY;
    }

    public void ResizeHeightToChildren(float minHeight = 0, float maxHeight = float.MaxValue)
    {
        // furthestTop starts at 0 and becomes the largest negated bottom edge among active widget
        // children. Bottoms at −50 and −200 give 200, which is then clamped between minHeight and
        // maxHeight.
        float furthestTop = 0f;
        Transform transform = container.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            Chui.Widget childWidget = child.GetComponent<Chui.Widget>();
            if (childWidget == null || !child.activeSelf)
            {
                continue;
            }

            float posY = childWidget.GetLocalPosition().y - childWidget.Height * childWidget.pivot.y;
            furthestTop = Mathf.Max(furthestTop, -posY);
        }

        Chui.Widget widget = container.GetComponent<Chui.Widget>();
        widget.Height = Mathf.Clamp(furthestTop, minHeight, maxHeight);
    }

    public void UpdatePlayerData(PlayerData pd)
    {
        // The coin label counts from the current SoftCurrency to pd's value over half a second.
        // Because start is read from @_.player here, this must run before the player's data are
        // replaced.
        Tweener.LabelTween tweeny = new Tweener.LabelTween() { delay = 0, time = 0.5f, start = @_.player.SoftCurrency, end = pd.SoftCurrency, curve = @_.tweener.statCurve, callback = (f) => { softCurrency.text = @_.lockit.Get("number", @_.language, f); } };
        @_.tweener.enqueue("softCurrency", tweeny);
    }

    /// <summary>
    /// Adds a second click handler to back alongside the one from Start, so both stay attached. The
    /// action runs first unless it is null, and then the window closes.
    /// </summary>
    public void SetQuitButtonAction(Action action)
    {
        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
        {
            if (action != null)
            {
                action();
            }
            @_.windowManager.CloseWindow(gameObject);
            return true;
        };
        
        Chui.Util.GetEventHandlers(back).onClicked.Add(callback);
    }

    // Update is called once per frame
    void Update () {
        // Lerp with t = deltaTime·10 covers about a sixth of the remaining gap per frame at 60
        // fps. Once within 1 unit of the target, animation stops without snapping exactly to it,
        // and touch is re-enabled.
        if (animate)
        {
            Vector3 now = scroll.content.GetLocalPosition();
            Vector3 next = Vector3.Lerp(now, target, Time.deltaTime * 10);
            scroll.SetLocalScrollPosition(next, true);
            if ((next - target).magnitude <= 1)
            {
                animate = false;
                @_.EnableTouch();
            }
        }

        // The countdown text is rewritten every frame from secondsToNewCards.
        newCardsTime.text = @_.lockit.Get("cards_shop_new", @_.language, Utilities.SecondsToCuteDate(@_.player.playerData.secondsToNewCards));
    }

    public PetTextContent commercialMidText;
    public PetTextContent commercialBottomText;
    public GameObject rewardedAds;
}
