/*
 * Runs one item cell in the chooser: it shows the item's icon and level text, tints the cell by
 * whether the player has unlocked the item, and equips the item on tap. SetLogicRep must be called
 * first, because both the click handler and SetNotificationNumber read the bound item.
 */
using UnityEngine;
using Chui;



public class ShareItemRep : MonoBehaviour
{
	public QuadContent itemIcon;
	private SharedItemsCollection.SharedItem logicRep;
	public PetTextContent notificationNumber;
	public GameObject notification;
	public Color enabledColor = Color.white;
	public Color disabledColor = Color.black;
	public Color unavaibleColor = new Color(0.66f, 0.49f, 0.258f);
	public ShareItemChooser logicParent;

	private bool isActionEnabled;

	public void Start()
	{
		notificationNumber.ChangeMaterialShaderToMask();
	}

	public void SetButtonAction(string pet)
	{
		Util.GetEventHandlers(gameObject).onClicked.Add((ti) => 
			{
				// A tap on a cell whose collider is not fully inside the scroll area's bounds in X
				// and Y is ignored, so half-visible rows do not react.
				if(!Utilities.ContainBoundsXY(logicParent.scrollStep.GetComponent<BoxCollider>().bounds, GetComponentInParent<BoxCollider>().bounds))
					return true;
				if(isActionEnabled)
				{
					// Equipping hides and updates the chooser, turns the minigame shop button back
					// on, and then closes the chooser.
					SharedItemsCollection.Instance.setShareItemOnPet(logicRep.uniqueID, pet);
					_.windowManager.GetOpenedWindow(_.WindowsCatalogue.shareItemChooser).GetComponent<ShareItemChooser>().HideAnimation(true);
					logicParent.UpdateState();
					_.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().EnableShopButton(true);
					_.windowManager.CloseWindow(_.windowManager.GetOpenedWindow(_.WindowsCatalogue.shareItemChooser));
					
				}
				return true;
			});
	}

	public void SetNotificationNumber()
	{
		PlayerData.ItemQuanity itemQuantity = _.player.getNumberOfAvaibleSharedItems(logicRep.uniqueID);
		int itemLevel = _.player.getLevelOfItem(logicRep.uniqueID);

		notification.SetActive(true);
		notification.gameObject.transform.localScale = Vector3.one * 2;

		// The text joins the level and the ID with an underscore, so level 2 of item 7 shows
		// "2_7".
		notificationNumber.text = itemLevel + "_" + logicRep.uniqueID;

		isActionEnabled = false;
		
		// An item the player does not own is greyed and not clickable; an owned one is enabled
		// and clickable.
		if(!itemQuantity.isUnlocked)
		{
			SetItemEnabled(false);
		}
		else
		{
			SetItemEnabled(true);
			isActionEnabled = true;
		}
	}

	public void SetItemEnabled(bool enabled)
	{		
		// The collider stays on even for locked items, and isActionEnabled blocks their clicks
		// instead. Locked items also switch to the ColoredStencil shader.
		GetComponent<BoxCollider>().enabled = true;

		if(!enabled)
			itemIcon.GetComponent<Renderer>().material.shader = Shader.Find("Custom/ColoredStencil");
		
		SetItemColor(enabled ? enabledColor : unavaibleColor);
    }

	public void SetTexture(Texture texture)
	{
		if(texture != null)
		{
			itemIcon.GetComponent<Renderer>().material.mainTexture = texture;

			// Keeps the aspect ratio inside the widget. A 200x400 texture gives a ratio of 0.5, so
			// a 300x300 icon becomes 150 wide, while a wider texture shrinks the height instead. A
			// null texture leaves the icon unchanged.
			float imageScale = (float)texture.width / texture.height;
			
			if(imageScale < 1)
				itemIcon.GetComponent<AnchoredWidget>().Width = itemIcon.GetComponent<AnchoredWidget>().Height * imageScale;
			else
				itemIcon.GetComponent<AnchoredWidget>().Height = itemIcon.GetComponent<AnchoredWidget>().Width / imageScale;

			itemIcon.material = itemIcon.GetComponent<Renderer>().material;
		}
	}

	public void SetItemColor(Color itemColor) 
	{
		itemIcon.material = itemIcon.GetComponent<Renderer>().material;
		itemIcon.GetComponent<Renderer>().material.SetColor("_Color", itemColor);
	}

	public void SetLogicRep(SharedItemsCollection.SharedItem item, ShareItemChooser parent)
	{
		logicParent = parent;
		logicRep = item;
	}
}
