/*
 * Runs one slot of the pet-clothing upgrade shop, showing it in one of several states and handling
 * a tap on it. A row first wires the slot with setLogicParent, setButtonAction and setValueLabel,
 * then sets its state with setItemStateImmediately, which picks a colour and saturation, shows the
 * price label or the bought symbol, and sets the isEnabled gate. A tap passes the gate, drag and
 * bounds checks, then goes through the buy flow. In Real mode that flow buys or recovers the item
 * through the endpoints, updates player data, half-hides the shop, refreshes the rows and plays a
 * delayed puff effect. In Preview mode it only writes the level into the overridden model and
 * saves it as historical clothes.
 */
using UnityEngine;

public class UpgradeItem : MonoBehaviour {
	/// <summary>
	/// Each Share member sits exactly five places after its non-share counterpart (Inacitve 0 to
	/// ShareItemUnavailble 5, Bought 2 to ShareItemBought 7), so UpgradeRow can add 5 to a computed
	/// state; Destroyed is 10.
	/// </summary>
	public enum UpgradeState {
		// Non Shareable
		Inacitve,
		AvailableToPurchase,
		Bought,
		BoughtAndEquipped,
		AvailableTooExpensive,
		// isShared
		ShareItemUnavailble,
		ShareItemToBuy,
		ShareItemBought,
		ShareItemBoughtAndEquipped,
		ShareItemToExpensive,
		Destroyed
	};
	public enum UpgradeMode {
		Real,
		Preview
	};

	/// <summary>
	/// Each colour and saturation pair is handed to changeItemColor by the matching state setter;
	/// inactiveSaturation has no initializer, so it is 0 unless set in the inspector.
	/// </summary>
	public float inactiveSaturation;
	public UnityEngine.Color inactiveColor = new UnityEngine.Color( 1.0f, 0.67f, 0.42f, 1.0f );
	public float boughtSaturation = 1.0f;
	public UnityEngine.Color boughtColor = UnityEngine.Color.white;
	public float forPurchaseSaturation = 1.5f;
	public UnityEngine.Color forPurchaseColor = UnityEngine.Color.white;
	public float equippedSaturation = 0.8f;
	public UnityEngine.Color equippedColor = UnityEngine.Color.white;
	public float toExpensiveSaturation = 0.8f;
	public UnityEngine.Color toExpensiveColor = new UnityEngine.Color(1.0f, 0.9f, 0.8f);
	public float destroyedSaturation = 0.2f;
	public UnityEngine.Color destroyedColor = new UnityEngine.Color( 0.5f, 0.9f, 0.8f );
	public UnityEngine.Texture dissolveTexture;
	private Button _button;
	private UnityEngine.GameObject _icon;
	private UpgradeItemContainer _container;

	private UpgradeShop.PetUpgrades partToUpgrade;
	private int                     upgradeLevel;
	private int                     itemCost;
	private bool                    isSharedItem;
	private UpgradeRow              logicParent;
	private UpgradeShop             logicUpgradeShop;
	public  UnityEngine.GameObject  puffEffect;
	       /// <summary>
	       /// Holds the latest puff, which DestroyMe removes after 2 seconds.
	       /// </summary>
	       UnityEngine.GameObject  puffInstance;
	public UpgradeState             currentState;
	public UpgradeMode              currentMode;   // Dal se on kupil nebo se divame jen tak. Jinak se muze hrac koukat i na vylepseni pro jine mazlicky (v Bordellu).

	/// <summary>
	/// These are only read in Preview mode and by SaveHistoricalClothes; setItemStateImmediately
	/// overwrites them on every call.
	/// </summary>
	private ClothesModel overridenModel;
	string overridenPet;

	/// <summary>
	/// Checked first by the click handler; when false the tap only plays the refusal sound.
	/// </summary>
	private bool isEnabled;

	public Button button {
		get {
			if ( _button == null ) {
				_button = GetComponentInParent<Button>();
			}
			return _button;
		}
	}

	public UnityEngine.GameObject icon {
		get {
			return container.Icon;
		}
	}

	public UnityEngine.GameObject label {
		get {
			return container.Label;
		}
	}

	public UnityEngine.GameObject boughtSymbol {
		get {
			return container.boughtSymbol;
		}
	}

	public UpgradeItemContainer container {
		get {
			// The `this != null` test uses Unity's overloaded equality, so a destroyed component
			// skips the child lookup and returns whatever was cached.
			if ( _container == null && this != null ) {
				_container = GetComponentInChildren<UpgradeItemContainer>();
			}
			return _container;
		}
	}

	/// <summary>
	/// Each call resets the slot to disabled, label shown and symbol hidden before dispatching, so
	/// every setter changes only what differs; BoughtAndEquipped never re-enables, so it stays
	/// disabled. Share states reuse the visuals of their non-share counterparts.
	/// </summary>
	public void setItemStateImmediately( UpgradeState state, UpgradeMode mode, ClothesModel model, string pet ) {
		if ( this == null ) {
			return;
		}
		overridenPet = pet;
		overridenModel = model;
		currentMode = mode;
		enableButton( false );
		label.SetActive( true );
		boughtSymbol.SetActive(false);
		currentState = state;
		switch ( state ) {
			case UpgradeState.Inacitve:
				setInactiveImmediately();
				break;
			case UpgradeState.AvailableToPurchase:
				setAvailableToPurchasImmediately();
				break;
			case UpgradeState.Bought:
				setBoughtImmediately();
				break;
			case UpgradeState.BoughtAndEquipped:
				setBoughtAndEquippedImmediately();
				break;
			case UpgradeState.AvailableTooExpensive:
				setAvailableTooExpensiveImmediately();
				break;
			case UpgradeState.ShareItemUnavailble:
				setInactiveImmediately();
				break;
			case UpgradeState.ShareItemBought:
				setBoughtImmediately();
				break;
			case UpgradeState.ShareItemToBuy:
				setAvailableToPurchasImmediately();
				break;
			case UpgradeState.ShareItemToExpensive:
				setAvailableTooExpensiveImmediately();
				break;
			case UpgradeState.ShareItemBoughtAndEquipped:
				setBoughtAndEquippedImmediately();
				break;
			case UpgradeState.Destroyed:
				setDestroyedImmediately();
				break;
		}

		// Derived from the enum name: all five Share members contain "Share" and Destroyed does
		// not, e.g. ShareItemBought gives true and Bought gives false.
		isSharedItem = ( currentState.ToString().Contains( "Share" ) );
	}

	public void setButtonAction( UpgradeShop.PetUpgrades changingPart, int level ) {
		partToUpgrade = changingPart;

		upgradeLevel = level;
		// The handler is added to the parent object's click list and returns true on every path.
		Chui.Util.GetEventHandlers( transform.parent.gameObject ).onClicked.Add(ti => {
			// A disabled item plays the refusal sound and stops here.
			if (!isEnabled) {
				@_.audioManager.playAudio("Button_can_not_touch_or_buy");
				return true;
			}
			// pokud je on aktualne aktivni, tak se nemuzem na nic hrabnout
			// pokud je toucha mimo scroll step, tak se taky na nic nehrabem
			if ( logicParent.scrollStep.isDragging || !Utilities.ContainBoundsXY( logicParent.scrollStep.GetComponent<BoxCollider>().bounds, GetComponentInParent<BoxCollider>().bounds ) || !canBuyOrChange() ) {
				return true;
			}
			if ( !isSharedItem ) {
				standartBuyFlow();
			} else {
				shareBuyFlow();
			}
			return true;
		});
	}

	public void setLogicParent( UpgradeRow upgradeRow, UpgradeShop mainShop ) {
		logicParent = upgradeRow;
		logicUpgradeShop = mainShop;
	}

	/// <summary>
	/// The icon is sized to the texture times 1.3, e.g. 100x80 gives 130x104; a null texture clears
	/// the image but keeps the previous size.
	/// </summary>
	public void setIcon( UnityEngine.Texture texture ) {
		icon.GetComponent<Renderer>().material.mainTexture = texture;
		float scale = 1.3f;
		if ( texture != null ) {
			icon.GetComponent<Chui.AnchoredWidget>().Width = texture.width * scale;
			icon.GetComponent<Chui.AnchoredWidget>().Height = texture.height * scale;
		}
	}

	public void enableButton( bool value ) {
		isEnabled = value;
	}

	/// <summary>
	/// itemCost stored here is the price the two-argument purchaseItem sends, so this must run
	/// before a purchase.
	/// </summary>
	public void setValueLabel( int value ) {
		PetTextContent valueText = label.GetComponent<PetTextContent>();
		valueText.text = @_.lockit.Get( "number", @_.language, value );
		valueText.fontSize = 45f;
		itemCost = value;
		valueText.ChangeMaterialShaderToMask();
	}

	/// <summary>
	/// Only equipped or unavailable states refuse; AvailableTooExpensive passes here and is stopped
	/// later by the soft-currency check in tryToBuyUpgrade.
	/// </summary>
	private bool canBuyOrChange() {
		if ( currentState == UpgradeState.BoughtAndEquipped ||
			currentState == UpgradeState.Inacitve ||
			currentState == UpgradeState.ShareItemUnavailble ||
			currentState == UpgradeState.ShareItemBoughtAndEquipped ) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Preview skips any purchase and goes straight to OnChange.
	/// </summary>
	private void standartBuyFlow() {
		if ( currentMode == UpgradeMode.Preview ) {
			OnChange();
		} else {
			purchaseItem( () => {
				if ( @_.tutorialBeforeShop ) {
					@_.tutorialBeforeShop = false;
				}
				halfHideShop();
				logicUpgradeShop.UpdateRowsState();
				// The wow effect waits for the half-hide animation: a 0.4 s animation gives 0.42
				// s, or 0.05 s if the shop is already hidden. It is called by name, so renaming
				// newClothsWowEffect breaks this.
				Invoke( "newClothsWowEffect", UpgradeShop.isHidden ? 0.05f : ( getUpgradeShop().GetHalfHideAniamtionLenght() * 1.05f ) );
			}, OnChange
			);
		}
	}
	/// <summary>
	/// Real mode writes the level into CurrentClothes, refreshes that part on the pet and saves it
	/// to the server. Preview mode writes into the overridden model, applies the whole model to the
	/// pet and saves it as historical clothes.
	/// </summary>
	private void OnChange() {
		@_.audioManager.playAudio( "Button_Shop_select_item" );
		if ( currentMode == UpgradeMode.Real ) {

			updateClothes( upgradeLevel );
			changeClothes();
			SaveCurrentClothes();

		} else {

			overridenModel.SetValue( partToUpgrade, upgradeLevel );
			var pet = @_.petInstance.GetComponent<PetInfo>();

			pet.SetClothes(overridenModel);
			pet.SetThingy(overridenModel.thingy, null);
			pet.SetChooserIsland(overridenModel.island);
			SaveHistoricalClothes();

		}
		halfHideShop();
		logicUpgradeShop.UpdateRowsState();
	}
	private void shareBuyFlow() {
	}
	private void purchaseItem( System.Action onBuy, System.Action onChange ) {
		tryToBuyUpgrade( partToUpgrade, upgradeLevel, itemCost, onBuy, onChange );
	}
	private void purchaseItem( System.Action onBuy, System.Action onChange, int upgradeLvl, int itemPrice ) {
		tryToBuyUpgrade( partToUpgrade, upgradeLvl, itemPrice, onBuy, onChange );
	}
	private void purchaseSharedItem( System.Action<int> onBuy, System.Action onChange, int upgradeLvl, int itemPrice ) {
		tryToBuyShareItem( partToUpgrade, upgradeLvl, itemPrice, onBuy, onChange );
	}

	private void newClothsWowEffect() {
		@_.audioManager.playAudio("Button_Shop_buy_item_no_voice");
		PetInfo pet = @_.petInstance.GetComponent<PetInfo>();
		pet.AnimateChangePart( partToUpgrade, -1, dissolveTexture );

		// Needs puffEffect assigned in the inspector.
		puffInstance = UnityEngine.Object.Instantiate( puffEffect );
		puffInstance.transform.position = getPuffPosition();
		puffInstance.AddComponent<DestroyMe>().Init(2f);
		GameObject miniGameWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow);

		if(miniGameWindow!=null)
		{
			miniGameWindow.GetComponent<MiniGameWindow>().AnimatePetAfterPurchase();
		}
	}

	/// <summary>
	/// Offsets scale with the camera's orthographicSize; with size 5 the head gives (0, 2), the
	/// body (0, -0.25) and the legs (0, -1).
	/// </summary>
	public Vector3 getPuffPosition() {
		float cameraHeight = @_.perspectiveCamera.orthographicSize;
		switch ( partToUpgrade ) {
			case UpgradeShop.PetUpgrades.Head:
			return new Vector3( 0.0f, ( cameraHeight * 0.4f ) );
			case UpgradeShop.PetUpgrades.Body:
			return new Vector3( 0.0f, -( cameraHeight * 0.05f ) );
			case UpgradeShop.PetUpgrades.Thingy:
			PetInfo pet = @_.petInstance.GetComponent<PetInfo>();
			return pet.tryToGetThingyPosition();
			case UpgradeShop.PetUpgrades.Island:
			return UnityEngine.Vector3.zero;
			case UpgradeShop.PetUpgrades.Legs:
			return new Vector3( 0.0f, -( cameraHeight * 0.2f ) );
			default:
			return UnityEngine.Vector3.zero;
		}
	}

	private void tryToBuyShareItem( UpgradeShop.PetUpgrades upgradePath, int value, int priceOfItem, System.Action<int> onBuy, System.Action onChange ) {
	}
	/// <summary>
	/// A destroyed copy of this level is recovered first and the method returns. An owned level, or
	/// Preview mode, only changes clothes. Otherwise it sends the purchase and applies the local
	/// change right after sending, not inside the server callback.
	/// </summary>
	private void tryToBuyUpgrade( UpgradeShop.PetUpgrades upgradePath, int value, int priceOfItem, System.Action onBuy, System.Action onChange ) {
		MiniClothesModel destroyedItem = ( @_.player.playerData.getDestroyedItem( value, upgradePath ) );
		if ( destroyedItem != null ) {
			@_.endpoints.RecoverDestroyedItems( destroyedItem.l, destroyedItem.i, (cb) => {

				@_.UpdatePlayerData(cb);
				onChange();

			}	);

			return;
		}
		if ( @_.player.GetUpgradePath( upgradePath ) >= value || currentMode == UpgradeMode.Preview ) {
			onChange();
		} else {
			int prevPathNumber = @_.player.GetUpgradePath( upgradePath );
			int backupValue = upgradeLevel;
			@_.endpoints.BuyItemUpgrade( changeTypeUpgradeToString( upgradePath ), backupValue, priceOfItem, (cb) => {
				@_.UpdatePlayerData(cb.playerData);
			});

			// Only applies when the level is above the owned path and the balance covers the
			// price; otherwise onBuy never runs.
			if ( upgradeLevel > prevPathNumber && @_.player.SoftCurrency >= priceOfItem ) {
				updateClothes(backupValue);
				@_.player.SetUpgradePath( upgradePath, backupValue );
				GameObject miniGameWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.miniGameWindow);
				if(miniGameWindow!=null)
				{
					// Animates from the current balance to the balance minus the price, so it must
					// run before the deduction below.
					miniGameWindow.GetComponent<MiniGameWindow>().enqueueSoftCurrency(@_.player.SoftCurrency, @_.player.playerData.SoftCurrency - priceOfItem, 0f, 0.5f);

				}
				@_.player.playerData.SoftCurrency -= priceOfItem;
				onBuy();
			}
		}
	}


	public static string changeTypeUpgradeToString( UpgradeShop.PetUpgrades upType ) {
		switch ( upType ) {
			case UpgradeShop.PetUpgrades.Head:
				return "head";
			case UpgradeShop.PetUpgrades.Body:
				return "body";
			case UpgradeShop.PetUpgrades.Legs:
				return "legs";
			case UpgradeShop.PetUpgrades.Thingy:
				return "thingy";
			case UpgradeShop.PetUpgrades.Island:
				return "island";
		}
		// Any value the switch does not list maps to "head".
		return "head";
	}

	/// <summary>
	/// Writes nothing when the pet has no PetInfo; Thingy and Island also clear the pet's thingy or
	/// island with -1.
	/// </summary>
	private void updateClothes( int choosenClothes ) {
		PetInfo pet = @_.petInstance.GetComponent<PetInfo>();
		if ( pet != null ) {
			switch ( partToUpgrade ) {
				case UpgradeShop.PetUpgrades.Head:
					@_.player.CurrentClothes.head = choosenClothes;
					break;
				case UpgradeShop.PetUpgrades.Body:
					@_.player.CurrentClothes.body = choosenClothes;
					break;
				case UpgradeShop.PetUpgrades.Legs:
					@_.player.CurrentClothes.legs = choosenClothes;
					break;
				case UpgradeShop.PetUpgrades.Thingy:
					@_.player.CurrentClothes.thingy = choosenClothes;
					pet.SetThingy( -1, null ); // pet se pak meni vzdy, kdyz se dostane do overPet.SetValueForClothes(), o zmenu thingyho mu ale jde jedine u gacku
					break;
				case UpgradeShop.PetUpgrades.Island:
					@_.player.CurrentClothes.island = choosenClothes;
					pet.SetMiniGameIsland( -1 );
					break;
			}
		}
	}

	private void halfHideShop() {
		getUpgradeShop().HideAnimation(true);
	}

	private UpgradeShop getUpgradeShop() {
		// Needs the upgrade shop window to be open, since GetComponent is called on the returned
		// object.
		return @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.upgradeShopWindow).GetComponent<UpgradeShop>();
	}
	private void closeShop() {
		GameObject upgradeShop = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.upgradeShopWindow);
		@_.windowManager.CloseWindow( upgradeShop );
		// Also needs the mini-game window to be open to re-enable its shop button.
		@_.windowManager.GetOpenedWindow( @_.WindowsCatalogue.miniGameWindow ).GetComponent<MiniGameWindow>().EnableShopButton( true );
	}


	private void changeClothes() {
		PetInfo pet = @_.petInstance.GetComponent<PetInfo>();
		pet.SetPartOfClothes( partToUpgrade, -1, null );
	}

	private void setDestroyedImmediately() {
		enableButton( false );

		changeItemColor( destroyedColor, destroyedSaturation );
	}

	private void setInactiveImmediately() {
		enableButton( false );

		changeItemColor( inactiveColor, inactiveSaturation );
	}

	private void setAvailableToPurchasImmediately() {
		enableButton( true );

		changeItemColor( forPurchaseColor, forPurchaseSaturation );
	}

	private void setBoughtImmediately() {
		enableButton( true );
		label.SetActive( false );
		boughtSymbol.SetActive(true);

		changeItemColor( boughtColor, boughtSaturation );
	}

	/// <summary>
	/// Has no enableButton call, so the disabled state from setItemStateImmediately stays.
	/// </summary>
	private void setBoughtAndEquippedImmediately() {
		changeItemColor( equippedColor, equippedSaturation );

		label.SetActive( false );
		boughtSymbol.SetActive(true);
	}

	private void setAvailableTooExpensiveImmediately() {
		enableButton( true );

		changeItemColor( toExpensiveColor, toExpensiveSaturation );
	}

	/// <summary>
	/// Unity's Renderer.material gives this renderer its own material instance, so the tint reaches
	/// only this icon; QuadContent is pointed at that instance before the shader values are set.
	/// </summary>
	private void changeItemColor( Color color, float saturationAmont ) {
		if ( icon.GetComponent<Renderer>() == null ) {
			return;
		}
		icon.GetComponent<Chui.QuadContent>().material = icon.GetComponent<Renderer>().material;
		icon.GetComponent<Renderer>().material.SetFloat( "_SaturationAmount", saturationAmont );
		icon.GetComponent<Renderer>().material.SetColor( "_Color", color );
	}

	#region Skrytej downloud
	private void SaveCurrentClothes() {
		// Sends all six current values, skin included, and replaces player data with the response.
		@_.endpoints.SaveClothes( @_.player.Pet, @_.player.CurrentClothes.head, @_.player.CurrentClothes.body, @_.player.CurrentClothes.legs, @_.player.CurrentClothes.thingy, @_.player.CurrentClothes.island, @_.player.CurrentClothes.skin, (playerData) => {
			@_.UpdatePlayerData(playerData);
		} );
	}
	private void SaveHistoricalClothes() {
		// Saves the overridden pet's model without a skin value.
		@_.endpoints.SaveHistoricClothes( overridenPet, overridenModel.head, overridenModel.body, overridenModel.legs, overridenModel.thingy, overridenModel.island, (playerData) => {
			@_.UpdatePlayerData(playerData);
		} );
	}
	#endregion
}
