/*
 * Renders one closet scroll entry from its ItemScrollData and turns clicks on it into closet
 * changes. Init sets the icon, rarity frame, dirt layer, notification, level-up sign and new badge
 * from player state. It then installs a click handler that ignores drags and calls OnClick, which
 * records the click on the open Closet and applies the item to its slot or switches the pet. The
 * level-up sign opens a popup that hides the closet GUI and refreshes it when the popup closes.
 * OnPetUnlock re-tints the icon once the closet reports the unlock.
 */
using UnityEngine;
using System.Linq;

public class ItemScrollElement : MonoBehaviour
{
    public Chui.QuadContent itemImage;
    public Chui.AnchoredWidget frame;
    public Chui.QuadContent content;
    public GameObject dirtLayer;
    public GameObject levelUp;
    public GameObject newBadge;
    public ItemScrollData data;

    public PetTextContent levelUpText;

    public Chui.QuadContent currentPetIcon;
    public GameObject notificationSymbol;

    public OutlineColorsContainer selectedFont;
    public OutlineColorsContainer deselectedFont;

    public GameObject levelUpFx;


    // COLORS
    public static Color colorPretty = new Color(0.725f, 0.862f, 0.854f);
    public static Color colorBeautiful = new Color(.9f, .4f, .5f);
    public static Color colorGorgeous = new Color(1f, .84f, .05f);

    public void Init(ItemScrollData data)
    {

        this.data = data;
        itemImage.GetComponent<Chui.AnchoredWidget>().bottomAnchor.offset = 0;
        itemImage.GetComponent<Chui.AnchoredWidget>().topAnchor.offset = 0;
        itemImage.GetComponent<Chui.AnchoredWidget>().leftAnchor.offset = 0;
        itemImage.GetComponent<Chui.AnchoredWidget>().rightAnchor.offset = 0;
        // Unselected entries draw at 35% opacity, and OnClick sets the same colour rule when it
        // selects.
        content.color = data.selected ? Color.white : new Color(1, 1, 1, 0.35f);
        currentPetIcon.gameObject.SetActive(data.petName == _.player.Pet);
        currentPetIcon.GetComponent<Chui.AnchoredWidget>().Revalidate();

        // Entries without a pet name show the item icon, and pet entries show the pet avatar.
        Texture textureToShow = (string.IsNullOrEmpty(data.petName)) ? UpgradesImageContainer.GetShareItemIcon(data.shareItemId) : PetsCollection.GetPetAvatar(data.petName);

        notificationSymbol.SetActive(_.player.areThereNewSkinsForPet(data.petName));
        // An id of -1 hides the whole entry renderer.
        GetComponent<Renderer>().enabled = (data.shareItemId == -1) ? false : true;
        // Dirt shows only on washable items with a positive id.
        dirtLayer.SetActive(_.player.canItemBeWashed(data.shareItemId) && data.shareItemId > 0);
        dirtLayer.GetComponent<Chui.AnchoredWidget>().RevalidateHierarchy();

        SetLevelUp();
        SetNewBadge();
        setTexture(textureToShow);
        setFrameColorFromItem();

        Chui.Util.GetEventHandlers(this.gameObject).onClicked.Set((d) =>
        {
            // A press that moved more than one unit from where it started counts as a scroll drag,
            // so it is consumed without selecting.
            if (d.DistanceFromStart > 1)
                return true;
            _.player.removeFromNewItems(data.shareItemId);
            newBadge.SetActive(false);
            OnClick();
            return true;
        });

        // making blank space.. 
        if (data.shareItemId < 0 && data.petName.Equals("doge"))
            itemImage.GetComponent<Renderer>().material.color = new Color(0, 0, 0, 0);
    }

    private void setFrameColorFromItem()
    {
        string rarity = SharedItemsCollection.Instance.getitemRarity(data.shareItemId);
        // Rarities outside the known three give a transparent frame; see getColorForRarity.
        frame.color = getColorForRarity(rarity);
    }

    public void EnableNotifications(bool enable)
    {
        notificationSymbol.SetActive(enable);
    }

    private void SetLevelUpSignActive(bool active)
    {
        levelUpFx.gameObject.SetActive(active);
        levelUp.SetActive(active);
        // Selected entries get a white sign, and the others a 70% gray.
        levelUp.GetComponent<Chui.AnchoredWidget>().color = data.selected ? Color.white : new Color(.7f, .7f, .7f, 1); ;
        levelUpText.colorPrefab = data.selected ? selectedFont : deselectedFont;
        levelUpText.SetAll();
        // When selected, the sign stretches from -0.15 to 1.15 of the width, making it 30% wider
        // than the entry.
        levelUp.GetComponent<Chui.AnchoredWidget>().leftAnchor.relative = data.selected ? -.15f : 0;
        levelUp.GetComponent<Chui.AnchoredWidget>().rightAnchor.relative = data.selected ? 1.15f : 1;
    }

    private void SetLevelUp()
    {
        // Pet entries never show the level-up sign.
        if (data.category != Closet.ClosetCategories.Pet)
        {
            SetLevelUpSignActive(_.player.canItemBeLevelUp(data.shareItemId));
            levelUpText.text = _.lockit.Get("closet_item_level_up");
            // This is checked after SetLevelUpSignActive, so the click handler is only set when
            // the sign is shown.
            if (levelUp.activeSelf)
            {
                Chui.Util.GetEventHandlers(levelUp).onClicked.Set((d) =>
                {
                    OpenLevelUpWindow();
                    return true;
                });
            }
        }
        else
        {
            levelUp.SetActive(false);
            levelUpFx.gameObject.SetActive(false);
        }
    }

    private void SetNewBadge()
    {
        Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
        // The badge stays hidden once the open closet has recorded a click on this id, even while
        // the player still lists the item as new. Ids are compared as strings, matching what
        // OnClick adds.
        newBadge.SetActive(_.player.isItemNew(data.shareItemId) && !closet.itemsClicked.Contains(data.shareItemId.ToString()));
    }

    private void OpenLevelUpWindow()
    {
        _.audioManager.playAudio("Button_regular");
        _.player.removeFromNewItems(data.shareItemId);
        Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
        // The closet GUI stays hidden while the popup is open. The close callback restores it and
        // refreshes the card, the glamour value and the visible scroll entries.
        closet.SetGUI(false);
        GameObject window = _.windowManager.OpenWindow(_.WindowsCatalogue.levelUpPopup);
        window.GetComponent<LevelUpWindow>().Init(data.shareItemId, closet.getCurrentCategory(), data.petName, () =>
        {
            closet.SetGUI(true);
            closet.SetUpCard(data.shareItemId);
            closet.SetGlamourValue();
            closet.masterScroll.RevalidateVisbleElements();
        });
    }

    public void OnPetUnlock()
    {
        // Selects the pet first, then blocks touch until Closet.UnlockPet calls back.
        OnClick();
        _.BlockTouch();

        Closet.UnlockPet(data.petName, (cb) =>
        {
            _.EnableTouch();
            _.UpdatePlayerData(cb, false);
            levelUp.SetActive(false);
            // Setting iconActive before reapplying the current texture makes setTexture swap the
            // dark inactive tint for the full-colour shader.
            data.iconActive = true;
            setTexture(itemImage.material.mainTexture);

            Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
            closet.FireTheCurtainEvent();
        });
    }

    public static Color getColorForRarity(string rarity)
    {
        // Any string other than the three known rarities yields transparent black.
        if (rarity.Equals("pretty"))
        {
            return colorPretty;
        }
        else if (rarity.Equals("gorgeous"))
        {
            return colorGorgeous;
        }
        else if (rarity.Equals("beautiful"))
        {
            return colorBeautiful;
        }
        else
            return new Color(0, 0, 0, 0);
    }

    public void OnClick()
    {
        // Entries with a negative id and the doge entry return before any sound, selection or
        // closet call.
        if (data.shareItemId < 0 || data.petName.Equals("doge")) // hides doge
            return;

        _.audioManager.playAudio("Button_regular");
        data.selected = true;
        content.color = data.selected ? Color.white : new Color(1, 1, 1, 0.35f);
        Closet closet = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
        closet.itemsClicked.Add(data.shareItemId.ToString());
        closet.InvokeOnItemSelection(data.shareItemId);
        // Pet entries switch the pet. Item entries go to the slot for their category, and a
        // category with no case below reaches only Select.
        if (!string.IsNullOrEmpty(data.petName))
        {
            closet.SetPet(data.petName, false);
        }
        else
        {
            switch (data.category)
            {
                case Closet.ClosetCategories.Heads:
                    closet.SetHead(data.shareItemId);
                    break;
                case Closet.ClosetCategories.Clothes:
                    closet.SetBody(data.shareItemId);
                    break;
                case Closet.ClosetCategories.Shoes:
                    closet.SetLegs(data.shareItemId);
                    break;
                case Closet.ClosetCategories.Gadget:
                    closet.SetThingy(data.shareItemId);
                    break;
                case Closet.ClosetCategories.Island:
                    closet.SetIsland(data.shareItemId);
                    break;

            }
        }
        closet.Select(data);

    }

    public void AnimateVisiblity(bool visible)
    {
        // Tweens the icon's visibility from 0 to 1 when showing and from 1 to 0 when hiding.
        _.tweener.AddToSimultaneousList(new Tweener.VisivilityTween(this.itemImage.gameObject, visible ? 0 : 1, visible ? 1 : 0));
    }

    private void setTexture(Texture texture)
    {
        var itemRenderer = itemImage.GetComponent<Renderer>();
        itemRenderer.material.mainTexture = texture;
        // The renderer's material is assigned back to itemImage, so both refer to the material
        // holding the new texture.
        itemImage.material = itemRenderer.material;

        // A null texture stops here, leaving the aspect and shader as they were.
        if (texture == null)
        {
            return;
        }

        // A 256×128 texture gives an aspect of 2.
        var aspect = (float)texture.width / texture.height;
        itemImage.GetComponent<Chui.AnchoredWidget>().fixedAspect = aspect;

        // to handle inactive tex in Closet
        if (!data.iconActive)
        {
            itemImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/ColorTransparent");
            itemImage.GetComponent<Renderer>().material.color = new Color(121f / 255f, 52f / 255f, 68f / 255f);
        }
        else
        {
            itemImage.GetComponent<Renderer>().material.shader = Shader.Find("Custom/ColoredGrayScaleNoMask");
            itemImage.GetComponent<Renderer>().material.color = Color.white;
        }

        // create the blank first space
        if (data.shareItemId < 0)
            itemImage.GetComponent<Renderer>().material.color = new Color(0, 0, 0, 0);

    }
}
