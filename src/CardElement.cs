/*
 * Fills one item card in a dynamic scroll list. The nested Data is built from a share item id and
 * the player's data. Its setOnGameObject passes itself to the card's Init. Init sets the item
 * picture and rarity label, fills the three badge slots and the glamour badge, and refreshes the
 * level-up bar. It then colours the frame by rarity. The badge slots and the level bar are
 * Injector-hosted instances, which are created on demand before their components are read.
 */
using UnityEngine;
using System.Collections.Generic;
using Chui;

 public class CardElement : MonoBehaviour//just to make easier to see it
{
	public Texture glamourSymbol;
	private BadgeItem[] badgesList;
	public BadgeItem galmourBadge;
	public RoundPetTextContent rairtyText;
	public QuadContent itemImage;
	public QuadContent frame;
	public GameObject slotIBadge;
	public GameObject slotIIBadge;
	public GameObject slotIIIBadge;
	public GameObject glamourPointsBadge;
	public Injector levelUpBarHolder;
	public LevelUpBar levelUpBar;

	/// <summary>
	/// Texture and badges are set first. The bar's Injector is then revalidated so the LevelUpBar
	/// instance exists. Running bar animations are hard-stopped before the new counts are applied,
	/// so the card is drawn with the new values and no animation.
	/// </summary>
	public void Init(Data data)
	{
		// The category matters only to SetCardTexture's low-id branch, which uses it to pick the
		// pet's asset bundle image.
		Closet.ClosetCategories category = Closet.upgradeToCategory(SharedItemsCollection.Instance.getItemType(data.shareItemId));
		SetCardTexture(data.shareItemId, category, data.rarity);
		setUpBadges(data);

		levelUpBarHolder.Revalidate();
		levelUpBar = levelUpBarHolder.GetInstanceComponent<LevelUpBar>();
		if (levelUpBar != null)
		{
			levelUpBar.HardStopAnimations();
			levelUpBar.Init(data.numberOfCardsOwned, data.numberOfCardNeeded , data.level, false, true, 0);
		}
		else 
			Debug.LogError("levelUpBar jest nullleesmfs");
		// The widget colour is reset to white, and the frame's own colour carries the rarity tint.
		frame.GetComponent<AnchoredWidget>().color = Color.white;
		frame.color = ItemScrollElement.getColorForRarity(data.rarity);
		rairtyText.colorPrefab = @_.gameModel.itemlevel.getFontStyleForRarity(data.rarity);
	}

	#region setting Method
	/// <summary>
	/// Ids below 5 take their image from the asset bundle of the pet in the open closet window, so
	/// that window must be open. Their label uses the common-rarity key with "none" as the language
	/// argument. Other ids use the key "rarity_" plus rarity, e.g. "epic" gives "rarity_epic", and
	/// the share item icon.
	/// </summary>
	public void SetCardTexture(int shareItemId, Closet.ClosetCategories category, string rarity)//for normal items, she/he must have a share item foo
	{
		if(shareItemId < 5)
		{
			rairtyText.text = @_.lockit.Get("rarity_common", "none");
			Closet closet = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.closetWindow).GetComponent<Closet>();
			SetTexture(UpgradesImageContainer.GetItemFromAssetBundle(closet.getCurrentPetName(), Closet.categoryToUpgrade(category),shareItemId));
		}
		else
		{
			rairtyText.text = @_.lockit.Get("rarity_"+rarity, @_.language);
			SetTexture(UpgradesImageContainer.GetShareItemIcon(shareItemId));
		}
	}


    public void setUpBadges(Data data)
    {
		// An inactive card keeps its old badges and glamour value.
		if(!gameObject.activeSelf)
		{
			return;	
		}
        // There are always three slots. Slot i shows badge i only when the data has more than i
        // badges. With two badges, slots 0 and 1 are activated and set, and slot 2 gets a null
        // texture and empty text without being deactivated.
        badgesList = new BadgeItem[3];
        badgesList[0] = RevalidateBadgesInstance(slotIBadge);
        badgesList[1] = RevalidateBadgesInstance(slotIIBadge);
        badgesList[2] = RevalidateBadgesInstance(slotIIIBadge);
        galmourBadge = glamourPointsBadge.GetComponentInChildren<BadgeItem>(true);

		// Replacing a null list with an empty one writes back into data, so later calls see an
		// empty list.
		data.badgesList = data.badgesList == null ? new List<SharedItemsCollection.SharedItem.Badge> () : data.badgesList;

        for(int i = 0; i<badgesList.Length; i++)
        {
            if (data.badgesList != null && data.badgesList.Count > i && badgesList[i] != null)
            {
                badgesList[i].gameObject.SetActive(true);
                badgesList[i].Set(BadgesItemContainer.getBadgeTexture(data.badgesList[i].name), @_.lockit.Get("badge_" + data.badgesList[i].name,@_.language));
			}
            else if (badgesList[i] != null)
            {
                badgesList[i].Set(null, string.Empty);
            }
        }
        if (galmourBadge != null)
        {
            galmourBadge.Set(glamourSymbol, data.pointsCount.ToString());
        }
    }

    /// <summary>
    /// The Injector is revalidated only when it has no instance yet. Repeated calls reuse the same
    /// BadgeItem.
    /// </summary>
    private BadgeItem RevalidateBadgesInstance(GameObject slot)
    {
        if (slot.GetComponent<Injector>().Instance == null)
        {
            slot.GetComponent<Injector>().Revalidate();
        }
        return slot.GetComponent<Injector>().GetInstanceComponent<BadgeItem>();
    }

	private void SetTexture(Texture texture, bool onlyColor = false)
	{
		itemImage.GetComponent<Renderer>().material.mainTexture = texture;
		itemImage.material = itemImage.GetComponent<Renderer>().material;
		if (texture != null)
		{
			// The image widget keeps the texture's proportions, e.g. 200x100 gives a fixedAspect
			// of 2. A null texture leaves the previous aspect in place.
			float aspect = (float)texture.width / texture.height;
			itemImage.GetComponent<AnchoredWidget>().fixedAspect = aspect;
			itemImage.GetComponent<AnchoredWidget>().Revalidate();
		}
	}
	#endregion

	#region innerData
	public class Data : DynamicScrollData
	{
		public int shareItemId;
		public int pointsCount;
		public List<SharedItemsCollection.SharedItem.Badge> badgesList;
		public int level;
		public int numberOfCardsOwned;
		public int numberOfCardNeeded;

		public string rarity;
        
		public Data(int shareItemId, PlayerData playerData)
        {
            this.shareItemId = shareItemId;

            int itemLevel = playerData.getLevelOfItem(shareItemId);

            // The stored level is one above the player's item level. Cards needed are looked up
            // for that shown level, while the GP bonus uses the raw level. For example, item level
            // 2 is shown as 3.
            this.level = itemLevel + 1;
            this.numberOfCardsOwned = playerData.getNumberOfAvaibleSharedItems(shareItemId).ownedCards;
            this.rarity = SharedItemsCollection.Instance.getitemRarity(shareItemId);
            this.numberOfCardNeeded = @_.gameModel.itemlevel.getCardsNeeded(rarity, level);
            this.pointsCount = @_.gameModel.itemlevel.getGPBonus(rarity, itemLevel);
            this.badgesList = SharedItemsCollection.Instance.getitemsBadgees(shareItemId);
        }

		public override string ToString ()
		{
			return string.Format ("[Data] {0} | {1}", shareItemId, pointsCount);
		}

		#region ChuiElementRelated
		
		public override void setOnGameObject (GameObject toSet)
		{
			 toSet.GetComponent<CardElement>().Init(this);
			
		}
		
		public override bool equals (DynamicScrollData check)
		{
			return false;//no need to comare them
		}
		#endregion
	}
	#endregion
}
