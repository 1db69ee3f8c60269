/*
 * Represents one upgrade slot in the closet. It compares its 1-based index with the player's
 * upgrade path for its part to pick a State, and draws that state with shaders, tints, a
 * background and a price label. A click buys the item in CanBuy or puts it on in Acitve; other
 * states ignore clicks. After either action the parent ShopItemBallon re-inits all slots, so the
 * next index becomes buyable. Buying changes the local balance and upgrade path at once, while the
 * server callback applies player data and reselects the closet category.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShopItemCloset : MonoBehaviour
{

    public const string coloredSaturationShaderName = "Custom/ColoredGrayScaleNoMask";
    public const string coloredTransparentShaderName = "Unlit/ColorTransparent";


	public Material specialMaterial;
    public Material normalMaterial;

    public PetTextContent   priceText;
    public Chui.QuadContent background;
    public Chui.QuadContent approved;
    public OutlineColorsContainer white;
    public OutlineColorsContainer brown;
    public Chui.QuadContent icon;
    public OutlineColorsContainer canBuyFontColors;
    public OutlineColorsContainer cantBuyFontColors;

    /// <summary>
    /// Tint for bought icons and the owned lottery button; solidPink tints locked ones.
    /// </summary>
    public Color turquoise = new Color(0.25f, 0.878f, 0.815f);
    public Color solidPink = new Color(0.474f, 0.203f, 0.267f);


    /// <summary>
    /// Written by SetState and read at click time, by Show and by the parent's OnItemSelected.
    /// </summary>
    public State                   currentState;
    private UpgradeShop.PetUpgrades currentPartOfPet;
    private int                     currentIndex;
    /// <summary>
    /// Filled by activatePriceText, so it is set only for CanBuy and CantBuy slots; BuyAction runs
    /// only from CanBuy, where it is set.
    /// </summary>
    private int                     currentPrice;
    private string                  currentPet;
    private ShopItemBallon          logicParent;

    public GameObject puffEffect;
    private GameObject puffInstance;
    public Texture dissolveTexture;


    /// <summary>
    /// Chosen by decideCurrentState from the slot index and the player's upgrade path.
    /// </summary>
    public enum State
    {
        CantBuy,
        CanBuy,
        Bought,
        ActiveAndWearing,
        Acitve
    }

    /// <summary>
    /// Resets the shared visuals (approved mark, price, background, saturation shader) before the
    /// state's setter, so nothing from the previous state remains.
    /// </summary>
    public void SetState(State state)
    {
        currentState = state;
        approved.gameObject.SetActive(false);
        priceText.gameObject.SetActive(false);
        background.gameObject.GetComponent<Renderer>().enabled = false;
        icon.material.shader = Shader.Find(coloredSaturationShaderName);
        switch (state)
        {


            case State.CantBuy:
                setCantBuy();
                break;
            case State.CanBuy:
                setCanBuy();
                break;
            case State.Bought:
                setBoughtState();
                break;
            case State.ActiveAndWearing:
                setActiveAndWearing();
                break;
            case State.Acitve:
                setActive();
                break;
        }
    }

    void setBoughtState()
    {

        approved.gameObject.SetActive(true);
        setSaturation(false);
    }

    void setCantBuy()
    {
        activatePriceText(cantBuyFontColors);
        // Locked items use the transparent shader with a pink tint instead of the saturation
        // shader.
        icon.material.shader = Shader.Find(coloredTransparentShaderName);
        setIconColor(solidPink);
    }

    void setActiveAndWearing()
    {
        setActive();
        // The worn item differs from Acitve only by its visible background.
        background.gameObject.GetComponent<Renderer>().enabled = true;

    }

    void setActive()
    {
        setSaturation(true);
        background.material = normalMaterial;
        approved.gameObject.SetActive(true);
    }

    void setCanBuy()
    {
       activatePriceText(canBuyFontColors);
        setSaturation(true);
        background.gameObject.GetComponent<Renderer>().enabled = true;
        // The buyable item gets specialMaterial as its background; setActive switches back to
        // normalMaterial.
        background.material = specialMaterial;
    }

    void setSaturation(bool active)
    {
        // Bought items get saturation 0 and a turquoise tint; every other saturated state gets
        // full colour and white.
        icon.material.SetFloat("_SaturationAmount", active ? 1 : 0);
        setIconColor(active?Color.white : turquoise);
    }

    void setIconColor(Color colorToSet)
    {
        // Keeps the current alpha so a running Hide or Show fade is not undone.
        icon.material.color = colorToSet.getWithAlpha(icon.material.color.a);
    }

    void activatePriceText(OutlineColorsContainer style)
    {
        // The price is looked up from the part and index and cached for BuyAction.
        currentPrice = UpgradeShopValues.Instance.getCostOfItem(currentPartOfPet, currentIndex);
        priceText.text = string.Format("{0} [icon:coin]",currentPrice);
        priceText.gameObject.SetActive(true);
        priceText.colorPrefab = style;
        priceText.SetAll(false);
    }

    public void Hide()
    {
        @_.tweener.AddToSimultaneousList(new Tweener.VisivilityTween(icon.gameObject, 1, 0));
        priceText.gameObject.SetActive(false);

    }

    public void Show()
    {

        @_.tweener.AddToSimultaneousList(new Tweener.VisivilityTween(icon.gameObject, 0, 1));
        // Matches SetState, which shows a price only in the two buy states.
        priceText.gameObject.SetActive(currentState == State.CanBuy || currentState == State.CantBuy);
    }

    public void DeactivateTexts()
    {
        priceText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters: the fields must be set before decideCurrentState reads them, and setTexture
    /// resets the tint to white before SetState applies the state's tint.
    /// </summary>
    public void Init(ShopItemBallon logicParent, string currentPet, UpgradeShop.PetUpgrades partOfPet ,int index)
    {
        setTexture(UpgradesImageContainer.GetItemFromAssetBundle(currentPet,partOfPet,index));
        this.logicParent = logicParent;
        currentPartOfPet = partOfPet;
        this.currentIndex =index;
        this.currentPet = currentPet;
        SetState(decideCurrentState());
        setClickAction();
      

    }

    void setClickAction()
    {
        // The handler reads currentState when clicked, so it follows later SetState calls without
        // being set again.
        Chui.Util.GetEventHandlers(gameObject).onClicked.Set(delegate
        {
            switch (currentState)
            {
            case State.CantBuy:
                break;
            case State.CanBuy:
                BuyAction();
                break;
            case State.Bought:
                break;
            case State.ActiveAndWearing:
                break;
            case State.Acitve:
                SetClothes(false);
                break;
            
            }
            return true;
        });
    }

    void BuyAction()
    {
        // The balance is checked against the price cached when this slot entered CanBuy.
        if (@_.player.SoftCurrency >= currentPrice)
        {
            if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.ShopOpened)
            {
                GameObject blende = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende);
                TutorialGui gui = blende.GetComponent<TutorialGui>();
                gui.RestoreWidgets();
                gui.HideHands();
            }
            // The callback applies the server's player data and reselects the current category so
            // the closet rebuilds from it.
            @_.endpoints.BuyItemUpgrade(UpgradeItem.changeTypeUpgradeToString(currentPartOfPet), currentIndex, currentPrice, cb =>
            {
                if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.ShopOpened)
                {
                    @_.ChangeStep(MiniGameTutorial.TutorialEnum.ItemBought);

                    StartCoroutine(PointToQuit());
                }
                @_.UpdatePlayerData(cb.playerData,true);
                logicParent.closet.SelectCategory(logicParent.closet.getCurrentCategory());
            });
            // The balance and upgrade path are changed here, outside the callback, so the slots
            // redraw immediately.
            @_.player.SoftCurrency -=currentPrice;
            @_.player.SetUpgradePath(currentPartOfPet,currentIndex);

            // If the closet is showing a pet other than the player's, only the clothing data is
            // updated and the pet is not restyled or animated.
            SetClothes(logicParent.closet.getCurrentPetName() != @_.player.Pet);
            if (logicParent.closet.getCurrentPetName() == @_.player.Pet)
            {
                newClothsWowEffect();
            }
            logicParent.RevalidateItems();
        }
        else
        {
            onNotNotEnoughtMonies();
        }
    }

    IEnumerator PointToQuit()
    {
        // Waits 2 seconds before pointing the tutorial at the closet's quit button.
        yield return new WaitForSeconds(2f);
        GameObject blende = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende);
        TutorialGui gui = blende.GetComponent<TutorialGui>();
        gui.Highlight(logicParent.closet.quitButton);
        gui.ShowHandLeftPoint(logicParent.closet.quitButton);
    }

    /// <summary>
    /// Disables the closet GUI while the popup is open. The first callback closes the popup and
    /// opens the gift shop; the second only restores the GUI.
    /// </summary>
    public void onNotNotEnoughtMonies()
    {
        logicParent.closet.SetGUI(false);
        var modal = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modal2Popup).GetComponent<Modal2Popup>();
        modal.Init(@_.lockit.Get("closet_not_enought_monies", @_.language), 
            ()=>
            {
                logicParent.closet.SetGUI(true);
                @_.windowManager.CloseWindow(modal.gameObject);
                @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftShop);
            },
            ()=>
            {
                logicParent.closet.SetGUI(true);
            });
    }

    void newClothsWowEffect()
    {
        @_.audioManager.playAudio("single_buy_mono", false, 1f);
        var pet = @_.petInstance.GetComponent<PetInfo>();

        pet.AnimateChangePart(currentPartOfPet, -1, dissolveTexture);

        puffInstance = Instantiate(puffEffect);
        puffInstance.transform.position = getPuffPosition();
        puffInstance.AddComponent<DestroyMe>().Init(2);
        logicParent.closet.AnimatePetAfterPurchase();
    }

    /// <summary>
    /// Offsets scale with the camera's orthographic size. With size 5: Head (0, 2, 0), Body (0,
    /// -0.25, 0), Legs (0, -1, 0). Island and any other part use the origin, and Thingy asks the
    /// pet.
    /// </summary>
    public Vector3 getPuffPosition()
    {
        var camSize = @_.perspectiveCamera.orthographicSize;
        switch (currentPartOfPet)
        {
            case UpgradeShop.PetUpgrades.Head:
                return new Vector3(0,camSize*(0.4f));
            case UpgradeShop.PetUpgrades.Body:
                return new Vector3(0, -camSize*(0.05f));
            case UpgradeShop.PetUpgrades.Thingy:
                return @_.petInstance.GetComponent<PetInfo>().tryToGetThingyPosition();
            case UpgradeShop.PetUpgrades.Island:
                return Vector3.zero;
                case UpgradeShop.PetUpgrades.Legs:
                return new Vector3(0, -camSize * (0.2f));
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Stores the index in the player's and the closet's clothing data. Unless logicOnly is set, it
    /// applies the item to the pet (Island through the closet, Thingy through SetThingy, other
    /// parts through SetPartOfClothes) and refreshes all slots.
    /// </summary>
    void SetClothes(bool logicOnly)
    {
        @_.player.CurrentClothes.SetValue(currentPartOfPet,currentIndex);
        logicParent.closet.clothesModel.SetValue(currentPartOfPet, currentIndex);
        if (logicOnly)
            return;
        logicParent.closet.DeselectAllItems();
        if (currentPartOfPet != UpgradeShop.PetUpgrades.Island && currentPartOfPet != UpgradeShop.PetUpgrades.Thingy)
        {
            @_.petInstance.GetComponent<PetInfo>().SetPartOfClothes(currentPartOfPet, currentIndex);
        }
        else
            if (currentPartOfPet == UpgradeShop.PetUpgrades.Thingy)
            {
                @_.petInstance.GetComponent<PetInfo>().SetThingy(currentIndex);
            }
            else
            {
                logicParent.closet.SetIsland(currentIndex, true);
            }



        logicParent.RevalidateItems();
    }

    void setTexture(Texture texture)
    {
        setIconColor(Color.white);
        var render = icon.GetComponent<Renderer>();
        render.material.mainTexture = texture;
        icon.material = render.material;
        // A null texture leaves the aspect unchanged.
        if (texture == null)
            return;
        // The float cast avoids integer division: 100×300 gives 0.333, not 0.
        var aspect = (float)texture.width/ texture.height;
        icon.GetComponent<Chui.AnchoredWidget>().fixedAspect = aspect;
        icon.GetComponent<Chui.AnchoredWidget>().Revalidate();
    }

    /// <summary>
    /// With upgrade path 2: index 1 is Bought, index 2 is ActiveAndWearing if the clothing value is
    /// 2 and Acitve otherwise, index 3 is CanBuy, and index 4 or above is CantBuy.
    /// </summary>
    State decideCurrentState()
    {
        var playerUpgrade = @_.player.GetUpgradePath(currentPartOfPet);
        if (currentIndex < playerUpgrade)
            return State.Bought;
        if (currentIndex == playerUpgrade)
        {
            if (@_.player.CurrentClothes.GetValue(currentPartOfPet) == currentIndex)
                return State.ActiveAndWearing;
            return State.Acitve;
        }
        if (currentIndex - 1 == playerUpgrade)
        {
            return State.CanBuy;
        }
        return State.CantBuy;
    }
}
