/*
 * Drives the closet's speech-bubble panel for one upgrade category. It holds a row of
 * ShopItemCloset slots, a lottery button for item 5, an upgrade-pet button and a pointer beak.
 * Init must run first, because it caches the closet, the category chooser and the slots that every
 * later call uses. ChangeCategory re-inits each slot with the category's upgrade type and a
 * 1-based index, or hides them all for the Pet category, and then rebuilds the lottery and upgrade
 * buttons. Slots call back into RevalidateItems after a purchase or a wear change so their
 * siblings refresh. The first-shop tutorial step started here is continued by the slots' buy
 * handler.
 */
using System;
using Chui;
using UnityEngine;
using Action = System.Action;
using Object = UnityEngine.Object;

public class ShopItemBallon : MonoBehaviour
{
    public QuadContent beak;
    /// <summary>
    /// Horizontal distance the beak is pulled toward the centre from the chosen category icon; see
    /// setBeakPosition.
    /// </summary>
    public float itemPostionOffset = 0.6f;
    public PetTextContent textNeedToUpgrade;
    public PetTextContent textReadyToupgrade;
    public PetButton upgradeButton;
    public GameObject[] items;
    /// <summary>
    /// Parallel to items: shopItems[k] is the slot found under items[k] and gets upgrade index k +
    /// 1.
    /// </summary>
    ShopItemCloset[] shopItems;

    public GameObject lotteryButton;
    /// <summary>
    /// Carries the price of item 5 and is hidden once the player's upgrade path reaches 5.
    /// </summary>
    public GameObject lotteryfakeButton;
    private Closet.ClosetCategories currentCategory;
    public Closet closet;
    private ShopCategoryChooser chooser;
    private string currentPet;
    public GameObject tutorialHand;
    /// <summary>
    /// invisible only sets the lottery button's starting alpha, 0 when true, so FadeIcon can bring
    /// it in later.
    /// </summary>
    public void Init(Closet closet, string currentPet, bool invisible = false)  
    {
        this.closet = closet;
        this.currentPet = currentPet;
        currentCategory = closet.getCurrentCategory();
        chooser = closet.shopBottom.GetComponent<ShopBottomCloset>().chooser;
        var i = 0;
        this.shopItems = new ShopItemCloset[items.Length];
        foreach (var item in items)
        {
            // Inactive children are searched too, so a slot that was hidden for the Pet category
            // is still found and then re-enabled.
            shopItems[i] = item.GetComponentInChildren<ShopItemCloset>(true);
            shopItems[i].gameObject.SetActive(true);
            // Indices are 1-based, so items[0] becomes upgrade index 1, matching the upgrade path
            // numbers ShopItemCloset compares against.
            shopItems[i].Init(this, currentPet, Closet.categoryToUpgrade(currentCategory), i+1);
            i++;
        }
        textNeedToUpgrade.gameObject.SetActive(false);
        SetUpLotteryButton(invisible);
        EnableUpgradeButton(@_.player.isCurrentPetMaxedOut());
        // A maxed-out pet can only move on to a new pet, so the panel switches straight to the Pet
        // category.
        if (@_.player.isCurrentPetMaxedOut())
        {
            ChangeCategory(Closet.ClosetCategories.Pet);
        }

        // When the closet reports a selection, any slot marked as worn is demoted to Acitve, which
        // drops its worn background.
        closet.onItemSelection+=(sender, e) =>
        {
            OnItemSelected();
        };

        // First-shop tutorial: advances the step to ShopOpened and points at the first slot;
        // ShopItemCloset.BuyAction moves the step on to ItemBought when an item is bought.
        if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.OpenShopHelper)
        {
            @_.ChangeStep(MiniGameTutorial.TutorialEnum.ShopOpened);
            GameObject blende = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende);
            @_.windowManager.MoveToFront(blende);
            GameObject item = items[0];
            TutorialGui gui = blende.GetComponent<TutorialGui>();
            gui.Highlight(item);
            gui.ShowHandRightPoint(item);
        }

    }

    public void OnItemSelected()
    {
        foreach (var shopItem in shopItems)
        {
            if (shopItem.currentState == ShopItemCloset.State.ActiveAndWearing)
            {
                shopItem.SetState(ShopItemCloset.State.Acitve);
            }
        }
    }

    public void ChangePetAndTextures(string currentPet)
    {
        this.currentPet = currentPet;
        var i = 0;
        foreach (var item in items)
        {
            shopItems[i].Init(this, currentPet, Closet.categoryToUpgrade(currentCategory), i + 1);
            i++;
        }
        
    }

    /// <summary>
    /// Unwraps the category and forwards it to the enum overload.
    /// </summary>
    public void ChangeCategory(Closet.CategoryName categoryWrapper)
    {
        ChangeCategory(categoryWrapper.category);
    }

    /// <summary>
    /// Shows the upgrade text and button when enabled. Otherwise, in the Pet category only, it
    /// shows a hint whose text depends on the player's pet: a null or empty next pet ID selects the
    /// no-more-pets message.
    /// </summary>
    void EnableUpgradeButton(bool enabled)
    {
        textReadyToupgrade.gameObject.SetActive(enabled);
        upgradeButton.gameObject.SetActive(enabled);
        textNeedToUpgrade.gameObject.SetActive(!enabled &&currentCategory == Closet.ClosetCategories.Pet);
        if (textNeedToUpgrade.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(@_.gameModel.content.getNextPetID(@_.player.Pet)))
            {
                textNeedToUpgrade.text = @_.lockit.Get("no_more_pets_info", @_.language);
            }
            else
            {
                textNeedToUpgrade.text = @_.lockit.Get("closet_need_to_buy_to_unlock", @_.language);

            }
        }
        if (enabled)
        {
            // The GetComponent check stops a second UnlockPetTutorial from being added when this
            // runs again.
            if (@_.player.isSecondPetUnlockable() && gameObject.GetComponent<UnlockPetTutorial>() == null)
            {
                var unlockPetTutorial= gameObject.AddComponent<UnlockPetTutorial>();
                unlockPetTutorial.hand = tutorialHand;
                unlockPetTutorial.unlockButton = upgradeButton.gameObject;
            }
            // The click handler is set only in the enabled case; otherwise the button is hidden.
            upgradeButton.OnClicked.Set(delegate
            {
                chooser.UnlockNewPet();
                return true;
            });
        }
    }

    /// <summary>
    /// The requested category is overridden to Pet while the current pet is maxed out. The upgrade
    /// button is enabled only when the pet is maxed out and a next pet ID exists. For the last pet
    /// the button is off and the no-more-pets hint shows instead.
    /// </summary>
    public void ChangeCategory(Closet.ClosetCategories  category)
    {

        if (@_.player.isCurrentPetMaxedOut())
        {
            category = Closet.ClosetCategories.Pet;
        }
        var petDoesntHasNext = string.IsNullOrEmpty(@_.gameModel.content.getNextPetID(@_.player.Pet));
        currentCategory = category;
        // Uses the category after the override, so a maxed pet's beak always points at the Pet
        // icon.
        setBeakPosition(chooser.getItemPosition(category), category);
        if (currentCategory != Closet.ClosetCategories.Pet)
        {
            var i = 0;
            foreach (var item in shopItems)
            {
                item.gameObject.SetActive(true);
                // i += 1 yields the incremented value, so the slots receive 1, 2, 3 … just as in
                // Init.
                item.Init(this,currentPet, Closet.categoryToUpgrade(currentCategory), i += 1);
            }
            textNeedToUpgrade.gameObject.SetActive(false);
        }
        else
        {
            if (@_.player.isCurrentPetMaxedOut())
            {
                textNeedToUpgrade.gameObject.SetActive(true);
            }
            foreach (var item in shopItems)
            {
                item.gameObject.SetActive(false);
            }
        }
        SetUpLotteryButton(false);
        EnableUpgradeButton(@_.player.isCurrentPetMaxedOut()&&!petDoesntHasNext);
    }

    /// <summary>
    /// Rebuilds every slot's state from the current player data, then refreshes the chooser's
    /// category progress, the header bar and the lottery button.
    /// </summary>
    public void RevalidateItems()
    {
        if (currentCategory != Closet.ClosetCategories.Pet)
        {
            var i = 0;
            foreach (var item in shopItems)
            {
                item.gameObject.SetActive(true);
                item.Init(this,currentPet, Closet.categoryToUpgrade(currentCategory), i += 1);
            }
        }
        else
        {
            foreach (var item in shopItems)
            {
                item.gameObject.SetActive(false);
            }
        }
        chooser.RevalidateCategoryProgress();
        closet.shopHeader.GetComponentInChildren<SCBarContainer>().FillWithData();
        SetUpLotteryButton(false);
    }

    /// <summary>
    /// Fades out every slot icon and the lottery button. ShowItems reverses this but keeps the
    /// lottery button off in the Pet category.
    /// </summary>
    public void HideItems()
    {
        foreach (var shopItem in shopItems)
        {
            shopItem.Hide();
        }
        FadeIcon(false);
        lotteryButton.SetActive(false);
    }

    public void ShowItems()
    {
        foreach (var shopItem in shopItems)
        {
            shopItem.Show();
        }
        FadeIcon(true);
        lotteryButton.SetActive(currentCategory != Closet.ClosetCategories.Pet);

    }

    /// <summary>
    /// Hides the lottery button and all price texts without fading the icons.
    /// </summary>
    public void DeactiveTexts()
    {

        lotteryButton.SetActive(false);
        foreach (var shopItem in shopItems)
        {
            shopItem.DeactivateTexts();
        }
    }

    


    /// <summary>
    /// Sets up the lottery button from the player's upgrade path for the category. Path 4 means
    /// item 5 is next and purchasable, 5 means it is owned, and any other value leaves it locked.
    /// In the Pet category the button is simply hidden.
    /// </summary>
    void SetUpLotteryButton(bool invisible)
    {
       
        if (currentCategory == Closet.ClosetCategories.Pet)
        {
            lotteryButton.SetActive(false);
            return;
        }
        lotteryButton.SetActive(true);
        // First installs a handler that does nothing, so only the path-4 branch below gives the
        // button an action.
        Chui.Util.GetEventHandlers(lotteryButton).onClicked.Set(delegate
        {
            return true;
        });
        var upgrade = Closet.categoryToUpgrade(currentCategory);
        if (@_.player.GetUpgradePath(upgrade) == 4)
        {
            // The price sent to the server comes from UpgradeShopValues, while the affordability
            // check below uses gameModel.prices for the player's level.
            var price =  UpgradeShopValues.Instance.getCostOfItem(upgrade, 5);
            ChangeColorOfLotteryButton("Custom/ColoredGrayScaleNoMask", Color.white, 1f, invisible?0:1);
            SetLotteryFakeButton(true, false);
            Chui.Util.GetEventHandlers(lotteryButton).onClicked.Set(delegate
            {
                if (@_.player.SoftCurrency >= @_.gameModel.prices.getPriceOfUpgrade(@_.player.Level, Closet.categoryToUpgrade(currentCategory), 5))
                {
                    // Touch stays blocked until the callback re-enables it, applies the returned
                    // player data, refills the header and opens the lottery window with the
                    // returned shared item IDs.
                    @_.BlockTouch();
                    @_.endpoints.BuyItemUpgrade(UpgradeItem.changeTypeUpgradeToString(upgrade), 5,price, cb =>
                    {
                        @_.EnableTouch();
                        @_.UpdatePlayerData(cb.playerData, false);
                        closet.shopHeader.GetComponentInChildren<SCBarContainer>().FillWithData();
                        ShareItemLottery.OpenLotteryWindow(upgrade, cb.sharedItemId.ToArray());
                    });
                    return true;
                }
                // With too little soft currency it opens the same popup a slot uses.
                shopItems[0].onNotNotEnoughtMonies();
                return true;
            });
        }
        else
            if (@_.player.GetUpgradePath(upgrade)== 5)
        {
            // Owned: turquoise tint, saturation 0 and no price button.
            ChangeColorOfLotteryButton("Custom/ColoredGrayScaleNoMask", shopItems[0].turquoise, 0f, invisible?0:1);
            SetLotteryFakeButton(false, true);

        }
        else
        {
            // Locked: pink, transparent shader and a disabled price button.
            ChangeColorOfLotteryButton("Unlit/ColorTransparent", shopItems[0].solidPink, 0f, invisible?0:1);
            SetLotteryFakeButton(true, true);
        }
    }

    private void SetLotteryFakeButton(bool setAcive, bool isDisabled)
    {
        lotteryfakeButton.SetActive(setAcive);
        if (setAcive)
        {
            lotteryfakeButton.GetComponent<PetButton>().SetText(string.Format("{0} [icon:coin]", @_.gameModel.prices.getPriceOfUpgrade(
                            @_.player.Level, Closet.categoryToUpgrade(currentCategory), 5)));
            
            lotteryfakeButton.GetComponent<PetButton>().isDisabled = isDisabled;
            lotteryfakeButton.GetComponent<PetButton>().Revalidate();
        }
    }

    /// <summary>
    /// Swaps the shader, tints with the given alpha and sets _SaturationAmount on the renderer's
    /// material. It then gives that same material to the QuadContent so both draw alike.
    /// </summary>
    void ChangeColorOfLotteryButton(string ShaderName, Color color, float saturationValue, float alfa)
    {
        lotteryButton.GetComponent<Renderer>().material.shader = Shader.Find(ShaderName);
        lotteryButton.GetComponent<Renderer>().material.color = color.getWithAlpha(alfa);
        lotteryButton.GetComponent<Renderer>().material.SetFloat("_SaturationAmount", saturationValue);
        lotteryButton.GetComponent<QuadContent>().material = lotteryButton.GetComponent<Renderer>().material;
    }

    /// <summary>
    /// The beak flips when the icon lies right of x = 0 and moves itemPostionOffset toward the
    /// centre, then 1.5 further left for Pet. With the default 0.6, x = 2 gives 1.4, x = -2 gives
    /// -1.4, and x = 2 for Pet gives -0.1. y and z are kept.
    /// </summary>
    void setBeakPosition(Vector3 itemPosition, Closet.ClosetCategories category)
    {
        beak.GetComponent<QuadContent>().uFlip = itemPosition.x > 0;
        itemPosition.x += itemPosition.x>0?- itemPostionOffset : itemPostionOffset ;
        itemPosition.x+= category== Closet.ClosetCategories.Pet?-1.5f:0;
        beak.GetComponent<AnchoredWidget>().SetWorldPosition(new Vector3(itemPosition.x, beak.transform.position.y, beak.transform.position.z));
    }

    void FadeIcon(bool visible)
    {
        @_.tweener.AddToSimultaneousList(new Tweener.VisivilityTween(lotteryButton, visible?0:1, visible? 1 : 0));

    }
    
}
