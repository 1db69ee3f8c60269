using System.Collections.Generic;
using UnityEngine;
using Chui;

/// <summary>
/// The big item card of the closet and the level-up window: item image, rarity text and frame
/// colour, up to three badges, the glamour points badge, the level bar and the dirt layer of an
/// item that can be washed.
/// </summary>
public class CardContentContainer : MonoBehaviour
{
	public enum State
	{
		Closet,
		LevelUpWindow
	}

	public QuadContent itemImage;
	public AnchoredWidget frame;
	public PetTextContent rarityText;
	public BadgeItem[] badges;
	public Widget badgeBackground;
	public PetButton galmourBadge;
	public LevelUpBar levelUpBar;
	public GameObject levelUpEffects;
	public GameObject[] petsButtons;
	public GameObject dirt;
	public Animator dirtAnimator;
	public State state;

	/// <summary>
	/// The dirt layer over the item; off after a level-up or wash.
	/// </summary>
	public bool dirtEnabled
	{
		get { return dirt != null && dirt.activeSelf; }
		set
		{
			if (dirt != null)
				dirt.SetActive(value);
		}
	}

	/// <summary>
	/// level is the item's 0-based level; the bar shows level + 1 and progress toward the next
	/// one. Ids below 5 are a pet's own pieces, drawn from the pet's bundle as CardElement does
	/// (no shared item, so their rarity reads "common"). Islands show no glamour points.
	/// </summary>
	public void setUpCard(State state, int itemId, string rarity, int cards, int cardsNeeded, int level, Closet.ClosetCategories category, string pet)
	{
		this.state = state;
		if (itemId < 5)
		{
			SetTexture(UpgradesImageContainer.GetItemFromAssetBundle(pet, Closet.categoryToUpgrade(category), itemId));
		}
		else
		{
			SetTexture(UpgradesImageContainer.GetShareItemIcon(itemId));
		}
		SetRarity(rarity);
		SetBadges(SharedItemsCollection.Instance.getitemsBadgees(itemId));
		galmourBadge.SetText(category == Closet.ClosetCategories.Island ? string.Empty : _.gameModel.itemlevel.getGPBonus(rarity, level).ToString());
		galmourBadge.Revalidate();

		levelUpBar.gameObject.SetActive(true);
		levelUpBar.Init(cards, cardsNeeded, level + 1, false);
		dirtEnabled = itemId > 0 && _.player.canItemBeWashed(itemId);
		// The level-up window plays its own level-up effect.
		if (state == State.LevelUpWindow)
			EnableLevelUpEffects(false);
	}

	/// <summary>
	/// The blank card of a pet with no saved clothes: its avatar, common rarity, and no level,
	/// badges or glamour points.
	/// </summary>
	public void SetClearCard(string petName)
	{
		SetTexture(PetsCollection.GetPetAvatar(petName));
		SetRarity("common");
		SetBadges(null);
		galmourBadge.SetText(string.Empty);
		levelUpBar.Clear();
		levelUpBar.gameObject.SetActive(false);
		dirtEnabled = false;
		EnableLevelUpEffects(false);
	}

	public void EnableLevelUpEffects(bool enable)
	{
		if (levelUpEffects != null)
			levelUpEffects.SetActive(enable);
	}

	public void EnablePetsButtons(bool enable)
	{
		if (petsButtons == null)
			return;
		foreach (GameObject button in petsButtons)
		{
			if (button != null)
				button.SetActive(enable);
		}
	}

	public void ChangeColorOfBadgeBackground(Color color)
	{
		if (badgeBackground != null)
			badgeBackground.color = color;
	}

	private void SetRarity(string rarity)
	{
		rarityText.text = _.lockit.Get("rarity_" + rarity, _.language);
		rarityText.colorPrefab = _.gameModel.itemlevel.getFontStyleForRarity(rarity);
		rarityText.SetAll(false);
		frame.color = ItemScrollElement.getColorForRarity(rarity);
	}

	/// <summary>
	/// Slots fill in order; the rest are cleared.
	/// </summary>
	private void SetBadges(List<SharedItemsCollection.SharedItem.Badge> itemBadges)
	{
		if (badges == null)
			return;
		for (int i = 0; i < badges.Length; i++)
		{
			if (badges[i] == null)
				continue;
			if (itemBadges != null && i < itemBadges.Count)
				badges[i].Set(BadgesItemContainer.getBadgeTexture(itemBadges[i].name), _.lockit.Get("badge_" + itemBadges[i].name, _.language));
			else
				badges[i].Set(null, string.Empty);
		}
	}

	private void SetTexture(Texture texture)
	{
		Renderer renderer = itemImage.GetComponent<Renderer>();
		renderer.material.mainTexture = texture;
		itemImage.material = renderer.material;
		if (texture != null && texture.height > 0)
		{
			// Keeps the image at the texture's proportions, as CardElement does.
			AnchoredWidget widget = itemImage.GetComponent<AnchoredWidget>();
			widget.fixedAspect = (float)texture.width / texture.height;
			widget.Revalidate();
		}
	}
}
