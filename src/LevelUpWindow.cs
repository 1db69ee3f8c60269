/*
 * Shows one item card with level-up and wash actions. Init reads the item's level, card count,
 * rarity and costs, and fills the bonus texts and the card. It then calls setButtons, which wires
 * both buttons and picks one of four layouts. Each action first checks soft currency, then
 * disables both buttons and calls the endpoint; the reply's player data is held in playerDataToSet
 * and is only applied in CloseMe. A level-up plays a two-part bar animation whose end calls
 * setUpForHigherLevel to move the window to the next level; a wash plays its animation and closes
 * after four seconds.
 */
using System;
using UnityEngine;
public class LevelUpWindow : MonoBehaviour {
	public PetButton closeButton;
	public GameObject closeArea;
	public PetButton levelUpButton;
	public PetButton washUpButton;
	public GameObject cardInjector;
	private CardContentContainer card;
	public PetTextContent levelUpBonusText;
	public PetTextContent washBonusText;
	public GameObject washedIconBottom;
	public GameObject contentFrame;
	private int sharedItemId;
	private int currentLevel;
	private int numberOfCards;
	private int washCost;
	private int levelUpCost;
	private int cardsNeededForNextLevel;
	private string rarity;
	private Closet.ClosetCategories category;
	public GameObject buttonSlotTop;
	public GameObject buttonSlotBottom;
	public GameObject dashedFrame;
	public GameObject washIconButton;
	public System.Action onClose;
	/// <summary>
	/// These colors are passed to the card's badge background: the first for layouts that show
	/// level-up, the second for the others.
	/// </summary>
	public Color whenLevelUpColor =  new Color(0,1f,0.7f,0.25f);
	public Color whenNotLevelUpColor =  new Color(1f,1f,1f,0.25f);
	public enum ButtonsMode  {
		TwoButtons,
		OnlyLevelUp,
		OnlyWashUp,
		None,
	}
	public float speedOfAnimation =  0.75f;
	public GameObject levelUpFxPrefab;
	private GameObject _levelUpFX;
	/// <summary>
	/// The effect is created on first use. Once that object is destroyed, Unity's overloaded null
	/// comparison reports it as null, so the next read creates a new one.
	/// </summary>
	private GameObject levelUpFX{
		get
		{
			if ((_levelUpFX == null))
			{
				_levelUpFX = UnityEngine.Object.Instantiate(levelUpFxPrefab);
				_levelUpFX.AddComponent<DestroyMe>().Init(2.0f);
			}
			return _levelUpFX;
		}
	}

	PlayerData playerDataToSet;
	private void Awake()
	{
		closeButton.OnClicked.Set(delegate(Chui.TouchInfo d)
		{
			_.audioManager.playAudio("Button_regular",false,1f);
			CloseMe();
			return true;
		});
		Chui.Util.GetEventHandlers(closeArea).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			_.audioManager.playAudio("Button_regular",false,1f);
			CloseMe();
			return true;
		});
	}

	public void Init(int itemId, Closet.ClosetCategories category, string pet, System.Action onClose = null)
	{
		this.sharedItemId = itemId;
		this.category = category;

		// The level-up cost and card need are looked up at currentLevel + 1; the wash cost uses
		// the current level.
		this.currentLevel = _.player.getLevelOfItem(this.sharedItemId);
		this.numberOfCards =_.player.getNumberOfAvaibleSharedItems(this.sharedItemId).ownedCards;
		this.rarity = SharedItemsCollection.Instance.getitemRarity(this.sharedItemId);
		this.washCost =  _.gameModel.itemlevel.getWashCost(rarity, currentLevel);
		this.levelUpCost =  _.gameModel.itemlevel.getCostNeeded(rarity, currentLevel+1);
		this.cardsNeededForNextLevel =  _.gameModel.itemlevel.getCardsNeeded(rarity, currentLevel+1);
		this.levelUpBonusText.text = getLevelUpText();
		this.washBonusText.text = _.lockit.Get("level_bar_clean_up_bonus", _.language, _.gameModel.itemlevel.getGPBonus(rarity, currentLevel));

		card = this.GetComponentInChildren<CardContentContainer>();
		card.setUpCard(CardContentContainer.State.LevelUpWindow, sharedItemId, rarity, numberOfCards, cardsNeededForNextLevel, currentLevel, this.category, pet);
		card.EnablePetsButtons(false);
		setButtons();
		this.onClose = onClose;
	}

	/// <summary>
	/// Island items get no level-up text. Otherwise the text carries the bonus gain: a bonus of 10
	/// now and 15 at the next level gives 5.
	/// </summary>
	private string getLevelUpText()
	{
		if( category == Closet.ClosetCategories.Island)
			return string.Empty;
		return _.lockit.Get("level_bar_level_up_bonus", _.language, _.gameModel.itemlevel.getGPBonus(rarity, currentLevel+1) - _.gameModel.itemlevel.getGPBonus(rarity, currentLevel));
	}

	public void CloseMe() {
		// The held server reply is applied before closing, with trails shown.
		if (playerDataToSet != null) _.UpdatePlayerData(playerDataToSet, showTrails : true);

		// Unity's null check skips the callback and the close once this component has been
		// destroyed.
		if (this != null) {
			if (onClose != null) {
				onClose();
			}

			_.windowManager.CloseWindow(gameObject);
		}
	}

	public void setButtonsMode(ButtonsMode mode)
	{
		// TwoButtons and OnlyLevelUp both use the level-up color and put wash in the bottom slot.
		// OnlyWashUp moves wash to the top slot and uses the other color. None hides both buttons
		// and uses its own anchors.
		switch(mode)
		{
		case ButtonsMode.TwoButtons:
			setState(
				levelUpActive: true,
				washUpActive: true,
				slot: 1,
				dashedFrameBottomAnchor: 0.0f,
				contentFrameBottomAnchor: 0.10f,
				background: whenLevelUpColor
			);
			break;
		case ButtonsMode.OnlyLevelUp:
			setState(
				levelUpActive: true,
				washUpActive: false,
				slot: 1,
				dashedFrameBottomAnchor: 0.2f,
				contentFrameBottomAnchor: 0.0f,
				background: whenLevelUpColor
			);
			break;
		case ButtonsMode.OnlyWashUp:
			setState(
				levelUpActive: false,
				washUpActive: true,
				slot: 0,
				dashedFrameBottomAnchor: 0.2f,
				contentFrameBottomAnchor: 0.0f,
				background: whenNotLevelUpColor
			);
			break;
		case ButtonsMode.None:
			setState(
				levelUpActive: false,
				washUpActive: false,
				slot: 1,
				dashedFrameBottomAnchor: 0.42f,
				contentFrameBottomAnchor: -0.18f,
				background: whenNotLevelUpColor
			);
			break;
		}
	}

	public void setState(bool levelUpActive, bool washUpActive, int slot, float dashedFrameBottomAnchor, float contentFrameBottomAnchor, Color background)
	{
		activateLevelUpButton(levelUpActive);
		activateWashButton(washUpActive);
		setWashUpButtonOnSlot(slot);
		dashedFrame.GetComponent<Chui.AnchoredWidget>().bottomAnchor.relative = dashedFrameBottomAnchor;
		contentFrame.GetComponent<Chui.AnchoredWidget>().bottomAnchor.relative = contentFrameBottomAnchor;
		card.ChangeColorOfBadgeBackground(background);
	}

	/// <summary>
	/// Slot 0 is the top slot; any other value means the bottom. SetParent is called without a
	/// flag, so world position is kept.
	/// </summary>
	void setWashUpButtonOnSlot(int slotId)
	{
		if (slotId == 0)
		{
			washUpButton.transform.SetParent(buttonSlotTop.transform);
			washBonusText.transform.SetParent(buttonSlotTop.transform);
		}else{
			washUpButton.transform.SetParent(buttonSlotBottom.transform);
			washBonusText.transform.SetParent(buttonSlotBottom.transform);
		}
	}

	void activateLevelUpButton(bool enabled)
	{
		levelUpButton.gameObject.SetActive(enabled);
		levelUpBonusText.gameObject.SetActive(enabled);
	}

	void activateWashButton(bool enabled)
	{
		washUpButton.gameObject.SetActive(enabled);
		washBonusText.gameObject.SetActive(enabled);
	}

	public void setUpForHigherLevel(int currentCardsNumber)
	{
		// Called after a level-up with the leftover cards: 7 owned with 5 needed passes 2.
		currentLevel++;
		numberOfCards = currentCardsNumber;
		this.rarity = SharedItemsCollection.Instance.getItemByUniqueID(this.sharedItemId).rarity;
		this.washCost =  _.gameModel.itemlevel.getWashCost(rarity, currentLevel);
		this.levelUpCost =  _.gameModel.itemlevel.getCostNeeded(rarity, currentLevel+1);
		this.cardsNeededForNextLevel =  _.gameModel.itemlevel.getCardsNeeded(rarity, currentLevel+1);
		card.galmourBadge.SetText(category == Closet.ClosetCategories.Island ? string.Empty : getCardGlamourPoints());

		this.levelUpBonusText.text = getLevelUpText();
		this.washBonusText.text = _.lockit.Get("level_bar_clean_up_bonus", _.language, _.gameModel.itemlevel.getGPBonus(rarity, currentLevel));

		levelUpButton.SetText( string.Format("[icon:coin] {0}", this.levelUpCost));
		washUpButton.SetText( string.Format("[icon:coin] {0}", this.washCost));

		// A card need of -1 is treated as meaning there is no further level.
		if (this.cardsNeededForNextLevel == -1)
		{
			setMaximumLevelState();
		}else if(currentCardsNumber < cardsNeededForNextLevel)
		{
			setLevelUpAsClose();
		}else{
			levelUpClickSet();
		}
	}

	public void setLevelUpAsClose()
	{
		levelUpBonusText.gameObject.SetActive(false);
		levelUpButton.SetText(_.lockit.Get("done", _.language));
		levelUpButton.OnClicked.Set(delegate(Chui.TouchInfo d)
			{
				_.audioManager.playAudio("Button_regular",false,1f);
				CloseMe();
				return true;
			});
	}

	public string getCardGlamourPoints()
	{
		return _.gameModel.itemlevel.getGPBonus(rarity, currentLevel).ToString();
	}

	public void setMaximumLevelState()
	{
		// The counter shows currentLevel + 1, the same form used after each level-up.
		setLevelUpAsClose();
		levelUpBonusText.gameObject.SetActive(false);
		card.levelUpBar.levelCounter.text =_.lockit.Get("level_bar_level", _.language, currentLevel+1 );
	}

	public void levelUpClickSet()
	{
		levelUpButton.OnClicked.Set(delegate(Chui.TouchInfo d)
		{
			_.audioManager.playAudio("Button_regular",false,1f);

			if (checkAndShowModalCashPopup(levelUpCost))
				return true;

			// Looked up before the request, for the level after the one being gained, to size the
			// second bar animation.
			int cardsNeededAfterNextLevel = _.gameModel.itemlevel.getCardsNeeded(rarity, currentLevel+2);

			levelUpButton.SetDisabled(true);
			washUpButton.SetDisabled(true);

			_.endpoints.LevelUpItem(this.sharedItemId, delegate(PlayerData cb)
			{
				card.dirtEnabled = false;
				_.audioManager.playAudio("level_up_double_mono",false,1f);
				levelUpFX.SetActive(true);
				playerDataToSet = cb;
				// The local coin count is lowered at once; the server's player data waits for
				// CloseMe.
				_.player.SoftCurrency -= levelUpCost;
				LevelUpBar.BarAnimation bar1Animation = new LevelUpBar.BarAnimation(
					numberOfCards, 0, cardsNeededForNextLevel,
					speedOfAnimation, onAnimationOver: () =>
						{
							// The layout is reset first so that setUpForHigherLevel can then turn
							// the button into "done" or the max state. numberOfCards and
							// cardsNeededForNextLevel still hold the old level's values at this
							// point.
							setButtonsMode(LevelUpWindow.ButtonsMode.OnlyLevelUp);
							setUpForHigherLevel(numberOfCards - cardsNeededForNextLevel);
							card.levelUpBar.levelCounter.text = _.lockit.Get("level_bar_level", _.language , currentLevel + 1);
							// Only level-up is enabled again; the wash button stays disabled.
							levelUpButton.SetDisabled(false);
						}
					);
				// When another level exists, the second animation runs the leftover cards against
				// that level's need; otherwise it carries the max-level message.
				LevelUpBar.BarAnimation bar2Animation = (cardsNeededAfterNextLevel > 0) ?
					new LevelUpBar.BarAnimation(0, numberOfCards - cardsNeededForNextLevel, cardsNeededAfterNextLevel, speedOfAnimation) :
					new LevelUpBar.BarAnimation(0, 1, 1, speedOfAnimation, message: _.lockit.Get("max_level", _.language));
				card.levelUpBar.Animate (bar1Animation, bar2Animation);
			});
			return true;
		});
	}

    public void setButtons()
    {
        // Both flags come from the player model and select the layout below.
        bool washActive = _.player.canItemBeWashed(sharedItemId);
        bool levelUpActive = _.player.canItemBeLevelUp(sharedItemId);

		levelUpButton.SetText( string.Format("[icon:coin] {0}", this.levelUpCost));
		levelUpClickSet();
        washUpButton.SetText( string.Format("[icon:coin] {0}", this.washCost));

        washUpButton.OnClicked.Set(delegate(Chui.TouchInfo d)
        {
			if (checkAndShowModalCashPopup(washCost))
				return true;

			// Both buttons stay disabled until the reply arrives, so a second tap cannot send the
			// request twice.
			levelUpButton.SetDisabled(true);
			washUpButton.SetDisabled(true);
			_.endpoints.WashUpItem(sharedItemId, delegate(PlayerData cb)
            {
                // After a wash, both buttons are hidden. CloseMe is invoked by name after four
                // seconds, so renaming it breaks this call.
                washUpButton.gameObject.SetActive(false);
                levelUpButton.gameObject.SetActive(false);
				card.dirtAnimator.SetTrigger("wash");

				_.audioManager.playAudio("sponge_mono",false,1f);
				playerDataToSet = cb;
				Invoke("CloseMe", 4f);
            });
            return true;
        });


        ButtonsMode mode;
        // Both allowed gives TwoButtons, one allowed shows that button alone, and neither gives
        // None.
        if (levelUpActive && washActive)
        {
            mode = ButtonsMode.TwoButtons;
        } else if (levelUpActive)
        {
            mode = ButtonsMode.OnlyLevelUp;
        } else if (washActive)
        {
            mode = ButtonsMode.OnlyWashUp;
        } else {
            mode = ButtonsMode.None;
        }

        setButtonsMode(mode);
    }

	/// <summary>
	/// Returns true when soft currency is below cost, after opening a popup; callers then stop. The
	/// popup's confirm closes it and opens the gift shop, and its cancel does nothing.
	/// </summary>
	public bool checkAndShowModalCashPopup(int cost)
	{
		// Se não tiver o dinheiro suficiente para lavar, mostrar o POPUP
		if (_.player.playerData.SoftCurrency < cost)
		{
			Modal2Popup modal = _.windowManager.OpenWindow(_.WindowsCatalogue.modal2Popup).GetComponent<Modal2Popup>();
			modal.Init(_.lockit.Get("closet_not_enought_monies", _.language), () =>
			{
				_.windowManager.CloseWindow(modal.gameObject);
				_.windowManager.OpenWindow(_.WindowsCatalogue.giftShop);
			}, () =>
			{
			});

			return true;
		}
		return false;
	}
}
