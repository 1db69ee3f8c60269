/*
 * Opens one or more gifts as animated card reveals, and can also preview a gift for sale with a
 * buy button. A preview starts at InitWithCardView; Init, reached directly, from
 * InitWithMultipleGifts, or after a purchase, turns a gift into a sorted list of cards and starts
 * the open animations. Animation events then drive the reveal: OnEjectStart or OnGiftFallen ejects
 * the first card, and OnReadyToEject installs the tap handler. Each tap shows the next card, opens
 * the next gift, or finishes and runs the callback. Spawned gift models are queued in instances
 * and removed oldest first in OnGiftHidden, and the last card on screen is kept in prevCard until
 * the next one lands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Chui;

public class GiftWindow : MonoBehaviour
{

	public GameObject scaleContainer;
	public GameObject cardPrefab;
	public GameObject touchCollider;
	public BezierCurve bezierCurve;
	public PetTextContent rarity;
	public PetTextContent numberOfCards;
	public GameObject cardWindow;
	public PetTextContent header;
	public PetTextContent scReward;
	public PetTextContent energyReward;
	public GameObject cardSlot;
	public PetTextContent cardCount;
	public GameObject energySlot;
	public PetButton closeButton;
	public PetButton buyButton;
	private GameObject prevCard;
	public Texture coinTexture;
	public Texture energyTexture;
	public GameObject timeGiftPrefab;
	public GameObject scGiftPrefab;
	public GameObject hcGiftPrefab;
	public GameObject prettyCards;
	public GameObject beautifulCards;
	public GameObject gorgeousCards;
	public PetTextContent prettyCardsCount;
	public PetTextContent beautifulCardsCount;
	public PetTextContent gorgeousCardsCount;
	public GameObject levelUpBarInjector;
	private LevelUpBar levelUpBar;
	/// <summary>
	/// Gift models created by SetPrefab, oldest first; OnGiftHidden destroys them from the front.
	/// </summary>
	private List<GameObject> instances = new List<GameObject>();
	public GameObject[] hackList;
	/// <summary>
	/// Set only when the last card of the last gift has been tapped past; it makes OnGiftHidden
	/// close the window instead of destroying a gift model.
	/// </summary>
	bool finished = false;
	public GameObject[] badges;
	public Style[] styles;
	public GameObject type;
	public GameObject tapToContinue;
	public GameObject goldContainer;

	[Serializable]
	public class Style
	{
		public string name;
		public OutlineColorsContainer style;
	}

	/// <summary>
	/// One revealed reward: energy, soft currency, or a shared item whose id picks its icon and
	/// level data.
	/// </summary>
	private class Card
	{
		public string rarity;
		public string type;
		public Texture texture;
		public int amount;
		public int id;

		public int getItemLevel()
		{
			return _.player.getLevelOfItem(id);
		}

		/// <summary>
		/// Cards required to reach the level after the current one, e.g. an item at level 2 asks
		/// the model for level 3.
		/// </summary>
		public int getCardsNeeded()
		{
			return _.gameModel.itemlevel.getCardsNeeded(rarity, getItemLevel() + 1);
		}
	}

	private List<Card> cards = new List<Card>();
	private List<PlayerData.Gift> gifts = new List<PlayerData.Gift>();
	private GiftWindow.Card shownCard;
	/// <summary>
	/// Index of the next card to eject; EjectCard uses it to tell the first card from later ones,
	/// and the remaining counter shows cards.Count minus it.
	/// </summary>
	private int currentCard;
	/// <summary>
	/// False until LateUpdate has re-enabled hackList and relaid the window; ResetInit clears it
	/// again.
	/// </summary>
	private bool inited;
	private Action callback;
	/// <summary>
	/// Index of the next gift in gifts; InitWithMultipleGifts and the tap handler increment it
	/// after reading.
	/// </summary>
	private int currentGift;
	/// <summary>
	/// Current gift model instance; Init only creates a new one when this is null, which the tap
	/// handler sets before opening the next gift.
	/// </summary>
	private GameObject injectedGift;

	void Start()
	{
		StartCoroutine(DisableGiftShop());
	}

	/// <summary>
	/// Waits 0.2 seconds before hiding the gift shop; the close button and OnClose make it active
	/// again.
	/// </summary>
	IEnumerator DisableGiftShop()
	{
		yield return new WaitForSeconds(0.2f);
		GameObject giftShop = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.giftShop);
		if (giftShop != null)
		{
			giftShop.SetActive(false);
		}
	}

	private void SetPrefab(string prefabId)
	{
		GameObject prefab = Utilities.GetGiftPrefab(prefabId);
		injectedGift = Instantiate(prefab);
		injectedGift.transform.SetParent(scaleContainer.transform, false);
		instances.Add(injectedGift);
	}

	public void OnGiftFallen()
	{
		foreach (Animator animator in injectedGift.GetComponentsInChildren<Animator>())
		{
			animator.SetTrigger("Hit");
		}
		// Only the first card is ejected here; later cards come from taps in OnReadyToEject.
		if (currentCard == 0) EjectCard();
    }

	public void InitWithCardView(Action callback, GiftsModel.Gift desc)
	{
		ResetInit();
		SetPrefab(desc.prefab);
		closeButton.OnClicked.Add(ti =>
		{
			_.windowManager.CloseWindow(gameObject);
			GameObject giftShop = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.giftShop);
			if (giftShop != null)
			{
				giftShop.SetActive(true);
			}
			return true;
		});
		if (desc.id == "sc_gift")
		{
			// The button is disabled when the player's soft currency is below the price of the
			// level's soft-currency gift, but the label shows desc.price.
			if (_.player.SoftCurrency < _.gameModel.gifts.GetScGift(_.player.Level).price)
				buyButton.SetDisabled(true);
			buyButton.SetText("[icon:coin] " + _.lockit.Get("number", _.language, desc.price));
			buyButton.OnClicked.Add(ti =>
			{
				// Disabled on tap so a second tap cannot send a second purchase while the first
				// request is pending.
				buyButton.SetDisabled(true);
				_.endpoints.BuyScGift(pd =>
				{
					_.UpdatePlayerData(pd, true);
					// Once the endpoint returns updated player data, the preview becomes a real
					// opening of the player's stored soft-currency gift.
					ResetInit();
					Init(_.player.playerData.scGift, callback);
				});
				return true;
			});
		}
		else if (desc.id == _.gameModel.settings.gold_gift_package.unique_id)
		{
			buyButton.SetText(_.gameModel.settings.gold_gift_package.getStringPrice());
			buyButton.OnClicked.Add(ti =>
			{
				_.windowManager.CreateThrobberAndBlockInput();
				// Stored in the field because the purchase result arrives later through
				// OnPurchase, which passes this field on to Init.
				this.callback = callback;
				BuyTransaction bt = new BuyTransaction(_.gameModel.settings.gold_gift_package);
				bt.startTransaction("gift");
				return true;
			});
		}
		// With no energy reward the energy slot is hidden and the card slot is re-anchored to the
		// horizontal centre at x = 0.
		if (desc.energy == null || desc.energy.max == 0)
		{
			energySlot.SetActive(false);
			var rectParent = cardSlot.GetComponent<AnchoredWidget>();
			rectParent.rightAnchor.relative = 0.5f;
			rectParent.leftAnchor.relative = 0.5f;
			rectParent.pivot.x = 0.5f;
			rectParent.Revalidate();
			var position = rectParent.GetLocalPosition();
			rectParent.SetLocalPosition(new Vector3(0f, position.y, position.z));
			rectParent.RevalidateHierarchy();

			cardCount.gameObject.GetComponent<AnchoredWidget>().Revalidate();

		}
		else
		{
			energyReward.text = desc.energy.min.ToString() + " - " + desc.energy.max.ToString();
		}
		cardCount.text = "x" + desc.shared_items.items_count.ToString();
		// The minimal_amounts dictionary must contain the keys pretty, beautiful and gorgeous, or
		// the indexer throws; a count of zero or less hides that rarity's row.
		prettyCardsCount.text = "x" + desc.shared_items.minimal_amounts["pretty"].ToString();
		beautifulCardsCount.text = "x" + desc.shared_items.minimal_amounts["beautiful"].ToString();
		gorgeousCardsCount.text = "x" + desc.shared_items.minimal_amounts["gorgeous"].ToString();
		if (desc.shared_items.minimal_amounts["pretty"] <= 0)
		{
			prettyCards.SetActive(false);
		}
		if (desc.shared_items.minimal_amounts["beautiful"] <= 0)
		{
			beautifulCards.SetActive(false);
		}
		if (desc.shared_items.minimal_amounts["gorgeous"] <= 0)
		{
			gorgeousCards.SetActive(false);
		}
		header.text = _.lockit.Get(desc.title, _.language);
		if (desc.sc == null || desc.sc.max == 0)
		{
			goldContainer.SetActive(false);
		}
		else
		{
			scReward.text = _.lockit.Get("number", _.language, desc.sc.min) + " - " + _.lockit.Get("number", _.language, desc.sc.max);
		}
		cardWindow.GetComponentInChildren<PackLayout>().Revalidate();
		AnchoredWidget[] widgets = cardWindow.gameObject.GetComponentsInChildren<AnchoredWidget>();
		foreach (AnchoredWidget widget in widgets)
		{
			widget.isStatic = true;
		}
	}

	public void OnPurchase(PurchaseManager.Product product)
	{
		if (product.id == _.gameModel.settings.gold_gift_package.unique_id)
		{
			Init(_.player.playerData.hcGift, callback);
		}
	}

	/// <summary>
	/// The list must not be empty; the first gift opens at once and the rest follow one by one as
	/// the player taps past each gift's last card.
	/// </summary>
	public void InitWithMultipleGifts(List<PlayerData.Gift> gifts, Action callback)
	{
		this.gifts = gifts;
		Init(gifts[currentGift++], callback);
	}

	public void Init(PlayerData.Gift gift, Action callback)
	{
		currentCard = 0;
		cards.Clear();
		if (injectedGift == null)
		{
			GiftsModel.Gift giftDesc = _.gameModel.gifts.GetGift(gift.modelId, _.player.Level);
			SetPrefab(giftDesc.prefab);
		}
		cardWindow.SetActive(false);
		this.callback = callback;
		// Energy and soft currency become cards only when greater than zero; each shared item
		// entry becomes one card, its string key parsed as an int id.
		if (gift.energy > 0)
		{
			cards.Add(new Card
				{
					rarity = "energy",
					type = "energy",
					texture = energyTexture,
					amount = gift.energy
				});
		}
		if (gift.sc > 0)
		{
			cards.Add(new Card
				{
					rarity = "coins",
					type = "sc",
					texture = coinTexture,
					amount = gift.sc
				});
		}
		foreach (KeyValuePair<string, int> card in gift.sharedItems)
		{
			int cardId = int.Parse(card.Key);
			share_itemModel sharedItem = _.gameModel.content.GetSharedItem(cardId);
			string rarity = sharedItem.rarity;
			cards.Add(new Card
				{
					rarity = rarity,
					type = "item",
					texture = UpgradesImageContainer.GetShareItemIcon(cardId),
					amount = card.Value,
					id = cardId
				});
		}
		// Sorts by each rarity's position in the model's order list; a rarity missing from that
		// list gets index -1 and comes before all listed ones, and List.Sort keeps no set order
		// among equal rarities.
		cards.Sort((x, y) => _.gameModel.gifts.order.IndexOf(x.rarity) - _.gameModel.gifts.order.IndexOf(y.rarity));
		SetTriggerInGift("Open");
		GetComponent<Animator>().SetTrigger("Open");
		GetComponent<Animator>().SetTrigger("OpenBox");
		StartCoroutine(DisableGiftShop());
		// Nothing has been ejected yet, so this shows the full card count, e.g. 5.
		numberOfCards.text = (cards.Count - currentCard).ToString();
	}

	public void OnClose()
	{
		GetComponent<Animator>().SetTrigger("Hide");
		SetTriggerInGift("Hide");
		GameObject giftShop = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.giftShop);
		if (giftShop != null)
		{
			giftShop.SetActive(true);
		}
		// Looked up from the injector each time, so it finds whatever level bar is currently its
		// child.
		levelUpBar = levelUpBarInjector.GetComponentInChildren<LevelUpBar>();
		levelUpBar.GetComponent<Animator>().SetTrigger("hide");
		if (prevCard != null) Destroy(prevCard);
	}

	/// <summary>
	/// Hides the hackList objects and arms LateUpdate to show them again and relayout on the next
	/// frame.
	/// </summary>
	private void ResetInit()
	{
		inited = false;
		foreach (GameObject item in hackList)
			item.SetActive(false);
	}

    void LateUpdate()
    {
		if (!inited)
		{
			inited = true;
			foreach (GameObject item in hackList)
				item.SetActive(true);
			QuadContent[] contents = GetComponentsInChildren<QuadContent>();
			foreach (QuadContent content in contents)
			{
				content.UpdateContent(content.gameObject.GetComponent<Widget>());
			}
			GetComponent<AnchoredWidget>().RevalidateHierarchy();
		}
    }

	private IEnumerator LateCardInit()
	{
		// Remembers which card started this wait, so tapToContinue appears only if no other card
		// was ejected during the 1.16 seconds of delay.
		var clickedCard = currentCard;
		yield return new WaitForSeconds(0.66f);
		levelUpBarInjector.transform.GetChild(0).gameObject.SetActive(true);
		if (shownCard.id > 0)
		{
			List<SharedItemsCollection.SharedItem.Badge> cardBadges = SharedItemsCollection.Instance.getitemsBadgees(shownCard.id);
			if (cardBadges != null)
			{
				// At most three badges are filled, so badges must hold at least three entries when
				// a card has three or more.
				for (int i = 0; i < Mathf.Min(cardBadges.Count, 3); i++)
				{
					badges[i].GetComponent<BadgeItem>().Set(BadgesItemContainer.getBadgeTexture(cardBadges[i].name), _.lockit.Get("badge_" + cardBadges[i].name, _.language));
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		if (clickedCard == currentCard)
			tapToContinue.SetActive(true);
	}

	private void EjectCard()
	{
		// Does nothing once all cards are shown; InitCard advances currentCard, so the counter is
		// updated after it, e.g. 5 cards and the first ejected gives 4.
		if (currentCard < cards.Count)
		{
			foreach (GameObject badge in badges)
			{
				badge.GetComponent<BadgeItem>().badgeIcon.gameObject.SetActive(false);
				badge.GetComponent<BadgeItem>().badgeName.gameObject.SetActive(false);
				badge.SetActive(false);
			}
			levelUpBarInjector.transform.GetChild(0).gameObject.SetActive(false);
			GetComponent<Animator>().SetTrigger("NextCard");
			SetTriggerInGift("Eject");
			InitCard();
			numberOfCards.text = (cards.Count - currentCard).ToString();
			if (shownCard.id > 0)
			{
				List<SharedItemsCollection.SharedItem.Badge> cardBadges = SharedItemsCollection.Instance.getitemsBadgees(shownCard.id);
				if (cardBadges != null)
				{
					// Badge objects are switched on at once but get their texture and name only
					// later in LateCardInit.
					for (int i = 0; i < Mathf.Min(cardBadges.Count, 3); i++)
					{
						badges[i].SetActive(true);
					}
				}
			}
			StartCoroutine(LateCardInit());
		}
	}

	public void OnEjectStart()
	{
		if (currentCard == 0) EjectCard();
	}

	public void OnReadyToEject()
	{
		// The collider is switched off on each tap and switched back on only when the next card
		// finishes its flight in InitCard, so taps during a flight are ignored.
		touchCollider.GetEventHandlers().onClicked.Set(ti =>
		{
			touchCollider.GetComponent<AnchoredWidget>().isColliderEnabled = false;
			tapToContinue.SetActive(false);
			if (currentCard < cards.Count)
				EjectCard();
			else if (currentGift < gifts.Count)
			{
				if (prevCard != null)
				{
					Destroy(prevCard);
					prevCard = null;
				}
				// Hides the current gift model and drops the reference so Init spawns a fresh
				// model for the next gift.
				SetTriggerInGift("Hide");
				GetComponent<Animator>().SetTrigger("Reopen");
				injectedGift = null;
				Init(gifts[currentGift++], callback);
			}
			else
			{
				finished = true;
				if (callback != null) callback();
			}
			return true;
		});
	}

	private void SetTriggerInGift(string trigger)
	{
		foreach (Animator animator in injectedGift.GetComponentsInChildren<Animator>())
		{
			animator.SetTrigger(trigger);
		}
	}

	private void InitCard()
	{
		// The card starts at zero scale at this window's position, and the BezierController is
		// given the shared bezierCurve before Play is called.
		GameObject card = Instantiate(cardPrefab, transform.position, transform.rotation) as GameObject;
		card.transform.localScale = Vector3.zero;
		card.GetComponent<BezierController>().bezierCurve = bezierCurve;
		CardContainer container = card.GetComponent<CardContainer>();
		shownCard = cards[currentCard++];
		// The rarity key must exist in the model's lockits dictionary, including the energy and
		// coins rarities used for non-item cards.
		string key = _.gameModel.gifts.lockits[shownCard.rarity];
		rarity.text = _.lockit.Get(key, _.language).ToUpper();
		if (shownCard.type == "item")
		{
			rarity.colorPrefab = _.gameModel.itemlevel.getFontStyleForRarity(shownCard.rarity);
			rarity.SetAll(false);
			type.SetActive(true);
		}
		container.icon.GetComponent<Renderer>().material.mainTexture = shownCard.texture;
		// Two triangles, 0-2-1 and 2-0-3, cover the four corners listed below.
		int[] faces = { 0, 2, 1, 2, 0, 3 };
		// Scales the quad so its longer side is one unit and it keeps the texture's aspect: a 200
		// wide by 100 high texture gives ratio 0.5 and the rect -0.5,-0.25 to 0.5,0.25; a 100 wide
		// by 200 high one gives ratio 2 and -0.25,-0.5 to 0.25,0.5.
		float ratio = (float)shownCard.texture.height / shownCard.texture.width;
		Vector4 rect = Vector4.zero;
		if (ratio < 1)
		{
			rect = new Vector4(-0.5f, -0.5f * ratio, 0.5f, 0.5f * ratio);
		}
		else
		{
			rect = new Vector4(-0.5f / ratio, -0.5f, 0.5f / ratio, 0.5f);
		}
		Vector3[] vertices = {
			new Vector3(rect.x, rect.y, 0),
			new Vector3(rect.z, rect.y, 0),
			new Vector3(rect.z, rect.w, 0),
			new Vector3(rect.x, rect.w, 0)
		};
		Vector2[] uv = {
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1)
		};
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = faces;
		container.icon.GetComponent<MeshFilter>().mesh = mesh;
		container.label.text = "x" + shownCard.amount.ToString();

		// Runs when the card's flight ends: plays its sound, re-enables taps, replaces the
		// previous card and, for items, starts the level bar.
		card.GetComponent<BezierController>().Play(() =>
		{
			playCardSound(shownCard.rarity);
			touchCollider.GetComponent<AnchoredWidget>().isColliderEnabled = true;
			// The level bar moves for every item card, the first one too, and it uses the card
			// just arrived.
			if (prevCard != null)
			{

				Destroy(prevCard);
			}
			if (shownCard.type == "item")
				AnimateLevelBar(shownCard);
			prevCard = card;
		});
	}

	private void playCardSound(string rarity)
	{
		if (rarity == "gorgeous")
		{
			_.audioManager.playAudio("gift_special_on_place_mono", false, 1f);
		}
		else
		{
			_.audioManager.playAudio("gift_on_place_mono", false, 1f);
		}
	}

	private void AnimateLevelBar(Card card)
	{
		levelUpBar = levelUpBarInjector.GetComponentInChildren<LevelUpBar>();
		if (levelUpBar.GetComponent<Animator>() != null)
		{
			levelUpBar.GetComponent<Animator>().SetTrigger("showFaster");
		}
		levelUpBar.Clear();
		// The bar starts at the owned count toward the next level and fills by the card's amount
		// over 2, e.g. 3 owned and 2 in the card animates from 3 to 5.
		levelUpBar.Init(_.player.getNumberOfAvaibleSharedItems(card.id).ownedCards,
						card.getCardsNeeded(),
						card.getItemLevel() + 1,
						true,
						false,
						0
		);

		levelUpBar.Animate(new LevelUpBar.BarAnimation(
			_.player.getNumberOfAvaibleSharedItems(card.id).ownedCards,
			_.player.getNumberOfAvaibleSharedItems(card.id).ownedCards + card.amount,
			card.getCardsNeeded(),
			2f
			));
	}

	public void OnGiftHidden()
	{
		if (finished)
		{
			_.windowManager.CloseWindow(gameObject);
		}
		else
		{
			// Not finished means a gift was replaced by Reopen, so the oldest spawned model is
			// removed.
			GameObject instance = instances[0];
			instances.RemoveAt(0);
			Destroy(instance);
		}
	}
}
