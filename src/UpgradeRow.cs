using UnityEngine;
using Chui;

/// <summary>
/// A logic class for showing and preparing Row with items of chosen pet.
/// </summary>
public class UpgradeRow : MonoBehaviour {

	public Texture		lockedItem;
	private UpgradeItem[] upgrades;
	public GameObject		shareItemParent;
	private UpgradeItem	_shareItem;
	public GameObject[]	upgradesParents;
	public GameObject		equippedLabel;
	public GameObject		buyButton;

	private UpgradesImageContainer _imagesContainer;

	int equippedLabelPosition = -1;
	int _buyLabelPosition = -1;
	private SnapScroll _scrollStep;

	string petShown;
	private UpgradeShop logicParent;

	// Level v upgrzade pro item, krery se jiz dal nezakoupi, z duvodu ze ho nekdo vlastni
	private int minLevelOfDestruction = int.MaxValue;
	private int maxLevelOfDestruction = int.MaxValue;

	private UpgradeItem shareItem {
		get {
			if ( _shareItem == null && shareItemParent != null ) {
				_shareItem = shareItemParent.GetComponentInChildren<UpgradeItem>();
			}
			return _shareItem;
		}
	}

	private UpgradesImageContainer imagesContainer {
		get {
			if ( _imagesContainer == null ) {
				_imagesContainer = GetComponentInParent<UpgradesImageContainer>();
			}
			return _imagesContainer;
		}
	}

	public SnapScroll scrollStep {
		get {
			if ( _scrollStep == null ) {
				_scrollStep = GetComponentInParent<SnapScroll>();
			}
			return _scrollStep;
		}
	}

	private int buyLabelPosition { get { return _buyLabelPosition; } set { _buyLabelPosition = value; } }
	/// <summary>
	/// Sets the part responsible.
	/// </summary>
	/// <param name="partOfPet">Part of pet, which should this row affect.</param>
	public void SetPartResponsible( UpgradeShop.PetUpgrades partOfPet, UpgradeShop mainShop, string pet, ClothesModel clothesModel  ) {
		petShown = pet;
		logicParent = mainShop;
		getUpgradesFromParent();
		// Zahodim pozice
		equippedLabelPosition = -1;
		buyLabelPosition = -1;

		minLevelOfDestruction = @_.player.playerData.getMinLevelOfItemDestruction( partOfPet );
		maxLevelOfDestruction = @_.player.playerData.getMaxLevelOfItemDestruction( partOfPet );

		// Item levels are 1-based: array slot i shows level i + 1, and the shared item is level 5.
		for ( int i = 0; i < upgrades.Length; i++ ) {
			if ( upgrades[i] != null ) {

				upgrades[i].setIcon(UpgradesImageContainer.GetItemFromAssetBundle(petShown, partOfPet, i + 1) );
				upgrades[i].setButtonAction( partOfPet, i + 1 );
				// Every item starts inactive here; real states arrive only with UpdateItemsState.
				upgrades[i].setItemStateImmediately(UpgradeItem.UpgradeState.Inacitve, getUpgradeMode(pet), clothesModel, pet );
				upgrades[i].setValueLabel( getItemCost( i + 1, partOfPet ) );

				upgrades[i].setLogicParent( this, mainShop );
			}
		}

		// Zpracuji share item
		setShareItem( partOfPet, pet, clothesModel );
		shareItem.setItemStateImmediately(UpgradeItem.UpgradeState.Inacitve, UpgradeItem.UpgradeMode.Real, clothesModel, pet);

		// The label shader is changed after a short delay because the label's local position must
		// be set first.
		Invoke( "ChangeLabelShader", 0.15f );
		// Nakonec schovam behcavky
		setEquipLabel( false, new Vector3( -9999, -9999 ) );
		setBoughtLabel( false, new Vector3( -9999, -9999 ), 0 );
	}

	private UpgradeItem.UpgradeMode getUpgradeMode( string pet ) {
		if ( @_.player.isCurrentPet( pet ) ) {
			return UpgradeItem.UpgradeMode.Real;
		} else {
			return UpgradeItem.UpgradeMode.Preview;
		}
	}

	/// <summary>
	/// Volano v prubehu nakupu itemu. Pri updatu player data
	/// je posilano UpgradeShop.UpdateRowsState ktere take vola update
	/// radku s nazvem petName
	/// </summary>
	public void UpdateItemsState( UpgradeShop.PetUpgrades partOfPet, string pet, ClothesModel clothesModel ) {
		petShown = pet;
		// Zahodim pozice
		equippedLabelPosition = -1;
		buyLabelPosition = -1;
		minLevelOfDestruction = @_.player.playerData.getMinLevelOfItemDestruction( partOfPet );
		maxLevelOfDestruction = @_.player.playerData.getMaxLevelOfItemDestruction( partOfPet );

		for ( int i = 0; i < upgrades.Length; i++ ) {
			if ( upgrades[i] != null ) {
				UpgradeItem.UpgradeState state;
				if ( @_.player.isCurrentPet( pet ) ) {
					state = decideItemState( i + 1, partOfPet );
				} else {
					// For another pet, states come only from that pet's saved model value; cost,
					// currency and destroyed items are ignored.
					state = decideItemStateOverrriden( i + 1, partOfPet, clothesModel.GetValue(partOfPet) );
				}

				upgrades[i].setItemStateImmediately( state, getUpgradeMode( pet ), clothesModel, pet );

				// Pokud je label v tento moment rovnou equiped
				if ( state == UpgradeItem.UpgradeState.BoughtAndEquipped ) {
					equippedLabelPosition = i;
				}

				// Pokud je label v tento moment rovnou Buy, tak d
				if ( state == UpgradeItem.UpgradeState.AvailableToPurchase ) {
					buyLabelPosition = i;
				}
			}
		}

		// Zpracuji sharovou polozku
		setShareItem( partOfPet, pet, clothesModel );
		setLabelsPosition( partOfPet, pet );

		Invoke( "ChangeLabelShader", 0.15f );
	}

	public void getUpgradesFromParent() {
		upgrades = new UpgradeItem[upgradesParents.Length];
		for ( int i = 0; i < upgradesParents.Length; i++ ) {
			upgrades[i] = upgradesParents[i].GetComponentInChildren<UpgradeItem>();
			SetBoxColliderSize(upgradesParents[i]);
		}
	}
	private void SetBoxColliderSize(GameObject item) {
		var size = item.GetComponent<AnchoredWidget>().Width;
		item.GetComponent<BoxCollider>().size = new Vector3(size, size * 1.3f, 1.0f);
		item.GetComponent<BoxCollider>().center = new Vector3(0.0f,-0.33f*size);
	}
	///<summary> Enable disable all buttons for situations where we do not want to use buy options without SFX or whatever </summary>
	public void enableButtonsInRow( bool enable ) {
		if ( upgrades != null ) {
			for ( int i = 0; i < upgrades.Length; i++ ) {
				if ( upgrades[i] != null ) {
					upgrades[i].enableButton( enable );
				}
			}

			shareItem.enableButton( enable );
		}
	}

	private void setShareItem( UpgradeShop.PetUpgrades partOfPet, string pet, ClothesModel clothesModel ) {
		if ( this == null ) {
			return;
		}

		UpgradeItem.UpgradeState state;
		if ( @_.player.isCurrentPet( pet ) ) {
			state = decideItemState( 5, partOfPet, true );
		} else {
			state = decideItemStateOverrriden( 5, partOfPet, clothesModel.GetValue(partOfPet), true );
		}
		shareItem.setItemStateImmediately( state, getUpgradeMode( pet ), clothesModel, pet );

		// Values above 4 mean the part holds the shared item, checked on the player's clothes for
		// the current pet and on the given model otherwise.
		bool holdsShareItem = ( @_.player.isCurrentPet( pet ) && @_.player.CurrentClothes.GetValue( partOfPet ) > 4 ) || // current pet has a share item
										( !@_.player.isCurrentPet( pet ) && clothesModel.GetValue( partOfPet ) > 4 ); // or the historical pet has

		// If is bought, set its clothes
		if ( state == UpgradeItem.UpgradeState.ShareItemBought && holdsShareItem ) {
			shareItem.setIcon( UpgradesImageContainer.GetShareItemIcon( clothesModel.GetValue( partOfPet ) ) );
			// Index 4 is one past the four regular slots, so setLabelsPosition puts the equipped
			// label on the shared item.
			equippedLabelPosition = 4;
		} else {
			shareItem.setIcon( lockedItem );
		}

		// Setting rewritable datas
		shareItem.setButtonAction( partOfPet, 5 );
		shareItem.setValueLabel( getItemCost( 5, partOfPet ) );
		shareItem.setLogicParent( this, logicParent );

		SetBoxColliderSize(shareItemParent);
	}

	/// <summary>
	/// Gets the cost of item.
	/// </summary>
	/// <returns>The item cost.</returns>
	/// <param name="itemlevel">Itemlevel.</param>
	/// <param name="partOfPet">Part of pet.</param>
	private int getItemCost( int itemlevel, UpgradeShop.PetUpgrades partOfPet ) {
		return UpgradeShopValues.Instance.getCostOfItem( partOfPet, itemlevel );
	}

	private void setLabelsPosition( UpgradeShop.PetUpgrades partOfPet, string pet ) {
		if ( equippedLabelPosition == -1 ) {
			// With no equipped regular item, an upgrade path of 5 means the shared item is worn.
			if ( @_.player.GetUpgradePath( partOfPet ) == 5 ) {
				// Pokud mam share item equpnuty, tu se ukaze jeveli neni ani j == 5
				setEquipLabel( true, shareItemParent.transform.localPosition );
			} else {
				setEquipLabel( false, Vector3.zero );
			}
		} else if ( equippedLabelPosition < upgradesParents.Length ) {
			setEquipLabel( true, upgradesParents[equippedLabelPosition].transform.localPosition );
		} else {
			setEquipLabel( true, shareItemParent.transform.localPosition );
		}

		// shared je +5
		if ( buyLabelPosition == -1 ) {
			// The buy label moves to the shared item only when the last regular level is owned, it
			// is affordable and the current pet is shown.
			if ( @_.player.GetUpgradePath( partOfPet ) == 4 && getItemCost( 5, partOfPet ) <= @_.player.SoftCurrency && @_.player.isCurrentPet( pet ) ) {
				setBoughtLabel( true, new Vector3( shareItemParent.transform.localPosition.x, 0, -1 ), getItemCost( 5, partOfPet ) );
			} else {
				setBoughtLabel( false, Vector3.zero, 0 );
			}
		} else {
			setBoughtLabel( true, new Vector3( upgradesParents[buyLabelPosition].gameObject.transform.localPosition.x, 0, -1 ), getItemCost( buyLabelPosition + 1, partOfPet ) );
		}
	}

	// Extra labels
	private void setEquipLabel( bool enabled, Vector3 position ) {
		equippedLabel.GetComponent<AnchoredWidget>().SetLocalPosition( position );
		equippedLabel.SetActive( enabled );
	}
	private void setBoughtLabel( bool enabled, Vector3 position, int value ) {
		// Pokud neni povolen, neni treba nastavovat
		buyButton.SetActive( enabled );
		if ( enabled ) {
			buyButton.GetComponent<AnchoredWidget>().SetLocalPosition( position );
			buyButton.GetComponentInChildren<PetTextContent>().text = @_.lockit.Get("number", @_.language, value);
		}
	}
	// Kvuli nastaveni loaclPosition
	private void ChangeLabelShader() {
		if ( buyButton.activeSelf ) {
			TextContent textCT = buyButton.GetComponentInChildren<TextContent>();
			(textCT as PetTextContent).ChangeMaterialShaderToMask();
		}
	}

	/// <summary>
	/// Vrati aktualni stav na dane pozici
	/// isShared => +5
	/// </summary>
	private UpgradeItem.UpgradeState decideItemState( int itemLevel, UpgradeShop.PetUpgrades upgradePath, bool isShared = false ) {
		UpgradeItem.UpgradeState state = UpgradeItem.UpgradeState.Inacitve;
		// Jeste jsme sice v tutorialu, ale se nekdy vratim na puvodni mazlika. 
		// Pokud si toho mazlika koupim ve vylepsovaci prodejne, tak se zobrazi zakoupene prvni dve veci k obleceni.
		// To nema tak byt, protoze tento stav byl nadefinovan pro tutorial
		if ( ( @_.player.playerData.tutorialFinished == false ) && ( @_.tutorialBeforeShop ) ) {
			if ( upgradePath == UpgradeShop.PetUpgrades.Head && itemLevel == 1 ) {
				return UpgradeItem.UpgradeState.AvailableToPurchase;
			} else {
				return UpgradeItem.UpgradeState.Inacitve;
			}
		}

		bool itemDestroyed = @_.player.playerData.isThisClothDestroyed( itemLevel, upgradePath );
		// A destroyed item is never shown as owned or equipped, so it falls through to the
		// purchase branch where it can be restored.
		if ( getCurrentClothes( upgradePath ) == itemLevel && !itemDestroyed ) {
			state = UpgradeItem.UpgradeState.BoughtAndEquipped;
		} else if ( itemLevel <= @_.player.GetUpgradePath( upgradePath ) && !itemDestroyed ) {
			state = UpgradeItem.UpgradeState.Bought;
		} else if ( itemLevel == @_.player.GetUpgradePath( upgradePath ) + 1 || ( minLevelOfDestruction == itemLevel ) ) {
			if ( getItemCost( itemLevel, upgradePath ) <= @_.player.SoftCurrency ) {
				// The shared item stays locked while a lower destroyed level still waits to be
				// restored.
				if ( isShared && ( minLevelOfDestruction < itemLevel ) ) {
					state = UpgradeItem.UpgradeState.Inacitve;
				} else {
					state = UpgradeItem.UpgradeState.AvailableToPurchase;
				}
			} else {
				state = UpgradeItem.UpgradeState.Inacitve;
			}
		}
		// Adding 5 maps a non-shared state to its shared twin, e.g. Bought (2) becomes
		// ShareItemBought (7).
		return isShared ? state + 5 : state;
	}
	// Pro previev.
	//value bude pretypovat na do intu
	private UpgradeItem.UpgradeState decideItemStateOverrriden( int itemLevel, UpgradeShop.PetUpgrades upgradePath, int value, bool isShared = false ) {
		// Levels above the saved value stay Inactive.
		UpgradeItem.UpgradeState state = UpgradeItem.UpgradeState.Inacitve;

		if ( value == itemLevel ) {
			state = UpgradeItem.UpgradeState.BoughtAndEquipped;
		} else if ( itemLevel <= value ) {
			state = UpgradeItem.UpgradeState.Bought;
		}
		return isShared ? state + 5 : state;
	}

	/// <summary>
	/// Vraci aktualni cislo cloths v dane casti
	/// </summary>
	private int getCurrentClothes( UpgradeShop.PetUpgrades whatClothes ) {
		switch ( whatClothes ) {
			case UpgradeShop.PetUpgrades.Head:
				return @_.player.CurrentClothes.head;
			case UpgradeShop.PetUpgrades.Body:
				return @_.player.CurrentClothes.body;
			case UpgradeShop.PetUpgrades.Legs:
				return @_.player.CurrentClothes.legs;
			case UpgradeShop.PetUpgrades.Thingy:
				return @_.player.CurrentClothes.thingy;
			case UpgradeShop.PetUpgrades.Island:
				return @_.player.CurrentClothes.island;
		}

		// An unknown part returns 0, which matches no 1-based item level.
		return 0;
	}
}
