/*
 * Shows one shop card for a card rarity. Init stores the rarity, copies the material, and calls
 * Refresh(0). Refresh looks up the player's card for that rarity and fills in the icon, title,
 * price and level-up bar from it. Refresh also re-registers the click handler that opens the card
 * shop window, passing this card back to it. A positive cardsBought also replays the particles and
 * tells the bar that cards were just added.
 */
using Chui;
using UnityEngine;

public class ClothesCard : MonoBehaviour {

	public PetTextContent title;

	public PetTextContent price;

	public QuadContent icon;

	public Material material;
    
    public DragListener dragListener;

	public GameObject particles;

    private string  rarity;

    private Material matInstance;

	public LevelUpBar levelUpBar;

    public void Init(string rarity) {
        this.rarity = rarity;
        // The copy is what the icon renders, so setting its mainTexture in Refresh leaves the
        // shared material asset unchanged.
        this.matInstance = new Material(material);
        this.Refresh(0);
    }

    public void Refresh(int cardsBought) {
	    // Particles run only after a purchase; Clear before Play restarts an effect that may still
	    // be running.
	    if (cardsBought > 0) {
		    particles.GetComponent<ParticleSystem>().Clear();	
		    particles.GetComponent<ParticleSystem>().Play();
	    }
        var card = _.player.playerData.cards[this.rarity];
        var sharedItem = _.gameModel.content.GetSharedItem(card.card);
        var tex =  UpgradesImageContainer.GetShareItemIcon(card.card);
        this.matInstance.mainTexture = tex;
        this.icon.material = matInstance;
        // The aspect is width over height, so a 256x128 icon gives 2.0; Revalidate is called after
        // the aspect has been set.
        this.icon.GetComponent<AnchoredWidget>().fixedAspect = (float)tex.width/tex.height;

		this.icon.GetComponent<AnchoredWidget>().Revalidate();

        
        var titlekey = _.gameModel.gifts.lockits[sharedItem.rarity];
	    title.text = _.lockit.Get(titlekey, _.language, null).ToUpper();
        title.colorPrefab = _.gameModel.itemlevel.getFontStyleForRarity(sharedItem.rarity);

        this.price.text = string.Format("{0} [icon:coin]", _.gameModel.settings.global_settings.GetCostByRarity(rarity, card.amount));

		int curItemLevel = _.player.getLevelOfItem(sharedItem.unique_id);
		// This is the count for the next level, so an item at level 2 asks for the cards needed to
		// reach level 3.
		int neededCards = _.gameModel.itemlevel.getCardsNeeded(sharedItem.rarity, curItemLevel + 1);
		int ownedCards = _.player.getNumberOfAvaibleSharedItems(sharedItem.unique_id).ownedCards;

		// The last argument is the count before this purchase; for example, 7 owned after buying 3
		// passes 4.
		levelUpBar.Init(	ownedCards,
							neededCards, 
							curItemLevel+1,
			false, cardsBought > 0, ownedCards - cardsBought);
		if (cardsBought == 0) {
			levelUpBar.setProgressBar(_.player.getNumberOfAvaibleSharedItems(sharedItem.unique_id).ownedCards, neededCards);
		}
 
        // The handler is registered again on every Refresh and captures this call's card,
        // sharedItem and price source.
        Util.GetEventHandlers(gameObject).onClicked.Set(ti => {
            // A touch that started a drag of the scroll does not open the shop.
            if (!dragListener.IsDragStarted) {
	            var buyCardScreen = _.windowManager.OpenWindow(_.WindowsCatalogue.cardShopWindow);
				buyCardScreen.GetComponent<CardShopWindow>().Init(card, sharedItem, matInstance, this, _.gameModel.settings.global_settings.GetCostByRarity(rarity, card.amount));
            }

            return true;
        });
    }
}
