/*
 * Fills a card purchase window from a player card entry, its shared item data, an icon material,
 * the price and the parent ClothesCard, and wires its two buttons. Init sets the icon aspect, the
 * rarity label, up to three badges, the level-up bar and the remaining-card count. It then either
 * disables the buy button or attaches a handler. That handler calls BuyShopCard, updates player
 * data, refreshes the parent card with the bought cards and closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CardShopWindow : MonoBehaviour {
    public GameObject[] badges;
    public Chui.QuadContent icon;
    public PetTextContent rarity;
    public PetButton quitButton;
    public PetButton buyButton;
    public GameObject levelUpBarInjector;
    public PetTextContent cardsLeft;

    public void Init(PlayerData.Card card, share_itemModel sharedItem, Material material, ClothesCard parentCard, int price)
    {
        
        icon.material = material;
        // The aspect is texture width over height, computed in float because width is cast first;
        // for example, 256x128 gives 2.0. Revalidate then lays the widget out with the new ratio.
        icon.GetComponent<Chui.AnchoredWidget>().fixedAspect = (float)material.mainTexture.width / material.mainTexture.height;
        icon.GetComponent<Chui.AnchoredWidget>().Revalidate();

        string rarityLockitString = @_.gameModel.gifts.lockits[sharedItem.rarity];
        
        rarity.text = @_.lockit.Get(rarityLockitString, @_.language).ToUpper();
        rarity.colorPrefab = @_.gameModel.itemlevel.getFontStyleForRarity( sharedItem.rarity );

        //badges
        List<SharedItemsCollection.SharedItem.Badge> itemBadges = SharedItemsCollection.Instance.getitemsBadgees( sharedItem.unique_id );
        if(itemBadges != null) {
            // Only the first three item badges are shown, so badges needs at least that many
            // slots. With two item badges, slots 0 and 1 are activated and any later slot keeps
            // the state it already had.
            for(int i = 0; i < Mathf.Min(itemBadges.Count,3);i++ ){
                badges[i].SetActive( true );
                badges[i].GetComponent<BadgeItem>().Set( BadgesItemContainer.getBadgeTexture( itemBadges[i].name ), @_.lockit.Get("badge_" + itemBadges[i].name, @_.language) );
            }
        }

        LevelUpBar levelUpBar = levelUpBarInjector.GetComponentInChildren<LevelUpBar>();
        // The bar's Animator, if there is one, is switched off before Clear, Init and
        // setProgressBar set the bar directly.
        if(levelUpBar.GetComponent<Animator>() != null) {
            levelUpBar.GetComponent<Animator>().enabled = false;
        }
        
        levelUpBar.Clear();
        int itemLevel = @_.player.getLevelOfItem( sharedItem.unique_id );
        // The bar targets the next level. With itemLevel 2, it asks how many cards are needed for
        // level 3 and shows owned cards against that count.
        int cardsNeeded = @_.gameModel.itemlevel.getCardsNeeded( sharedItem.rarity , itemLevel+1);

        levelUpBar.Init(@_.player.getNumberOfAvaibleSharedItems(sharedItem.unique_id).ownedCards,cardsNeeded,itemLevel+1,true);
        levelUpBar.setProgressBar(@_.player.getNumberOfAvaibleSharedItems(sharedItem.unique_id).ownedCards,cardsNeeded);

        quitButton.OnClicked.Add( (ti) => 
        {
            @_.windowManager.CloseWindow(this.gameObject);
            return true;
        });

        cardsLeft.text = @_.lockit.Get("cards_shop_left", @_.language, card.amount.ToString());

        buyButton.SetText(price + " " + "[icon:coin]");

        // The purchase handler is attached only when the player has at least the price in coins
        // and card.amount is above zero. Otherwise this call leaves the button disabled and adds
        // no click handler.
        if(@_.player.SoftCurrency < price || card.amount == 0)
        {
            buyButton.SetDisabled( true );
        } else
        {
            buyButton.OnClicked.Add( (ti) =>
            {
                // The button is disabled before the request is sent. The window closes only inside
                // the response callback, after player data and the parent card have been
                // refreshed.
                buyButton.SetDisabled(true);
                @_.endpoints.BuyShopCard( card.card, res =>
                {
                    @_.UpdatePlayerData(res.playerData, true);
                    parentCard.Refresh(res.cardsBought);
                    @_.windowManager.CloseWindow(this.gameObject);
                });
                return true;
            });
        }
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
