/*
 * Shows a scrollable grid of shared items for one pet and category, equips the item the player
 * taps, and marks the equipped item with a label. InitWithCategory must run first: it stores the
 * pet, builds one item GameObject per shared item, lays them out with GridLayout and plays the
 * show animation. Scrolling is off while the window animates in. OnDisable turns it back on and
 * schedules the row-based scroll bounds.
 */
using UnityEngine;
using Chui;


public class ShareItemChooser : MonoBehaviour 
{	
	private string pet;
	
	public GameObject shareItemPrefab;
	public Button quitButton;
	public Button hideButton;

	public GridLayout itemsGrid;

	public Scroll scrollObject;
	public SnapScroll scrollStep;
	/// <summary>
	/// This field is static, so every instance shares the half-hidden state and it outlasts the
	/// window.
	/// </summary>
	public static bool isHidden = false;
	
	private GameObject[] graphicRepItems;
	private SharedItemsCollection.SharedItem[] logicItems;
	
	public GameObject equippedLabel;

	private float sizeOfItem = 300;

	private void Start()
	{
		quitButton.SetClickListener((ti)=>
		{
			CloseMe(string.Empty);
		});

		hideButton.SetClickListener((ti)=>{
			HideAnimation(!isHidden);
		});
	}

	public void CloseMe(string openedWindowName = "")
	{
		itemsGrid.gameObject.SetActive(false);

		// The MenuMenu case closes faster (animation speed 2.5, close after 0.25 s) and turns the
		// minigame shop button back on. Any other name, including the empty string sent by the
		// quit button, goes back to the upgrade shop for the same pet.
		if(openedWindowName.Equals("MenuMenu"))
		{
			GetComponent<Animator>().SetFloat("speed", 2.5f);
			_.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().EnableShopButton(true);
			GetComponent<Animator>().SetTrigger(isHidden ? "hideHalf" : "HideFull");
			Invoke("CloseWindow", 0.25f);
		}
		else
		{
			GetComponent<Animator>().SetTrigger(isHidden ? "hideHalf" : "HideFull");
			Invoke("CloseWindow", 0.75f);
			_.windowManager.OpenWindow(_.WindowsCatalogue.upgradeShopWindow).GetComponent<UpgradeShop>().Init(pet, _.player.playerData.clothes[pet]);
		}
	}

	private void EnableItemInput(bool enable)
	{
		foreach(GameObject item in graphicRepItems)
		{
			item.GetComponent<AnchoredWidget>().isColliderEnabled = enable;
		}
	}

	public void CloseWindow()
	{
		_.windowManager.CloseWindow(gameObject);
	}
	
	public void Init()
	{
		scrollStep.GetComponent<BoxCollider>().enabled = scrollStep.enabled = false;
		
		// The chooser opens half-hidden or full to match UpgradeShop's state, and then copies that
		// state.
		GetComponent<Animator>().SetTrigger(UpgradeShop.isHidden ? "showHalf" : "ShowFull");

		isHidden = UpgradeShop.isHidden;

		hideButton.GetComponentInChildren<QuadContent>().vFlip = isHidden;
		
		// When the chooser opens half-hidden, OnDisable is called by name after 0.5 s to turn
		// scrolling back on, while the component itself stays enabled.
		if(isHidden)
			Invoke("OnDisable", 0.5f);
		
		GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(transform.localPosition.x, transform.localPosition.y, -1700));
	}

	public void InitWithCategory(string pet, UpgradeShop.PetUpgrades category)
	{
		// pet must be set before InflateWithItemCategory, because SetUpItems passes it to each
		// item's click action.
		this.pet = pet;

		InflateWithItemCategory(category);
		Init();
	}

	public void HideAnimation(bool hide)
	{
		SetLabelPosition();

		if(hide)
		{
			// Hiding while already hidden triggers no animation, but showing always triggers one.
			if(isHidden)
					return;
			isHidden = true;

			GetComponent<Animator>().SetTrigger("hide");
		}
		else
		{
			isHidden = false;
			GetComponent<Animator>().SetTrigger("show");
		}

		hideButton.GetComponentInChildren<QuadContent>().vFlip = isHidden;
	}

	private void InflateWithItemCategory(UpgradeShop.PetUpgrades category)
	{
		logicItems = SharedItemsCollection.Instance.getAllItemsByCategory(category);
		graphicRepItems   = SetUpItems(logicItems);

		// yOffset is set before SetUpArray because SetUpArray runs the layout at once. Each cell
		// is 300 by 300, anchored at its centre, with an xOffset of 0.3.
		itemsGrid.yOffset = 19.5f;

		itemsGrid.SetUpArray(graphicRepItems, (go) => new Vector2(sizeOfItem, sizeOfItem), (go, pos) => go.GetComponent<AnchoredWidget>().SetLocalPosition(pos), new Vector2(0.5f, 0.5f), 0.3f);
		Invoke("SetLabelPosition", 0.6f);
	}
	
	public void OnDisable()
	{
		scrollStep.GetComponent<BoxCollider>().enabled = scrollStep.enabled = true;
		Invoke("setScrollBounds", 0.05f);
	}
	
	public void OnEnable()
	{
		scrollStep.GetComponent<BoxCollider>().enabled = scrollStep.enabled = false;
	}

	public void SetLabelPosition()
	{
		// If several items are worn, the last one in the array wins; if none is worn, the label is
		// hidden.
		int itemIndex = -1;
		for(int i = 0; i < logicItems.Length; ++i)
		{
			if(_.player.isWearingThisItem(pet, logicItems[i].uniqueID))
			{
				itemIndex = i;
			}
		}

		if(itemIndex == -1)
		{
			equippedLabel.SetActive(false);
			return;
		}

		equippedLabel.SetActive(true);
		// The label sits 0.4 of an item below the item's centre, which is 300 * 0.4 = 120 units,
		// at z -1.
		equippedLabel.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(graphicRepItems[itemIndex].transform.localPosition.x, graphicRepItems[itemIndex].transform.localPosition.y - (sizeOfItem * 0.4f), -1));
		equippedLabel.transform.localScale = Vector3.one;

		AnchoredWidget icon = equippedLabel.transform.GetChild(0).FindChild("Icon").GetComponent<AnchoredWidget>();
		icon.Width = 210;
		icon.SetLocalPosition(icon.transform.localPosition.getWithY(0));
	}

	private void CheckAndMoveToTheNextPet()
	{
		// When switchPets is set, every related window is closed and the unlock popup is opened
		// again from scratch.
		if(_.player.playerData.switchPets)
		{
			_.windowManager.CloseWindow(_.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow));
			_.windowManager.CloseWindow(_.windowManager.GetOpenedWindow(_.WindowsCatalogue.upgradeShopWindow));
			_.windowManager.CloseWindow(_.windowManager.GetOpenedWindow(_.WindowsCatalogue.shareItemChooser));
			_.windowManager.CloseWindow(_.windowManager.GetOpenedWindow(_.WindowsCatalogue.unlockNewPetPopup));
			_.windowManager.OpenWindow(_.WindowsCatalogue.unlockNewPetPopup);
		}
	}

	public GameObject[] SetUpItems(SharedItemsCollection.SharedItem[] array)
	{
		var result = new System.Collections.Generic.List<GameObject>();

		for (int i = 0; i < array.Length; i++) 
		{
			GameObject item 		= Instantiate(shareItemPrefab);
			item.transform.parent   = transform;
			AnchoredWidget awidget  = item.GetComponent<AnchoredWidget>();

			result.Add(item);

			awidget.SetLocalPosition (item.transform.localPosition.getWithZ(-20));
			item.name	    = item.name + "_" + i;

			ShareItemRep shareItem = item.GetComponent<ShareItemRep> ();
			// SetLogicRep must come before SetNotificationNumber, which reads the bound item.
			shareItem.SetLogicRep (array [i], this);
			shareItem.SetButtonAction (pet);
			shareItem.SetTexture(UpgradesImageContainer.GetShareItemIcon(array[i].getType(), array[i].uniqueID));
			shareItem.SetNotificationNumber();
			shareItem.transform.localScale = Vector3.one;
		}

		return result.ToArray();
	}

	public void UpdateState()
	{
		for(int i = 0; i < graphicRepItems.Length; ++i)
			graphicRepItems[i].GetComponent<ShareItemRep>().SetNotificationNumber();
		SetLabelPosition();
	}

	private void setScrollBounds() 
	{
		// The scroll steps are the first item of each row: with 3 columns and 3 rows they are
		// indices 0, 3 and 6. The two callbacks turn the items' colliders off and back on.
		GameObject[] scrollItems = new GameObject[itemsGrid.numOfRows];

		for(int i = 0; i < itemsGrid.numOfRows; i++)
		{
			scrollItems[i] = graphicRepItems[itemsGrid.numOfColumns * i];
		}

		scrollStep.Init(sizeOfItem, scrollItems, 1 / transform.parent.lossyScale.x, ()=>EnableItemInput(false), ()=>EnableItemInput(true));
	}
}
