/*
 * Shows one requirement row for a filter: a have/needed counter, a met/unmet checkbox pair, and
 * either a badge name with its icon or a rarity label. setState fills the row and wires its tap.
 * The tap flips the row's selection and reports the new state and the row's key to the owning
 * Closet. setValues later refreshes the counter, but only for updates that carry the key the row
 * was set up with.
 */
using UnityEngine;
using System;
using Chui;

public class BCRequierment : MonoBehaviour {
	public GameObject checkboxOn;
	public GameObject checkboxOff;
	public QuadContent badgeIcon;
	public PetTextContent numbersTexts;
	public new PetTextContent name;
	public PetTextContent rarityTexts;
	public int valuesWeHave;
	public int valueNeeded;
	public string valueChecking;

	public GameObject backgroundSelected;
	public GameObject backgroundDeselected;
	public bool isSelected;
	private Closet filterParent;
	private string badgeName;


	public class LogicRequierment
	{
		public enum ReqType{rarity, badge}
		public int need;
		public string name;
		public ReqType reqType;
		/// <summary>
		/// Copies the blocker's name and quantity; isBadge picks which kind of requirement this is.
		/// </summary>
		public LogicRequierment(BeautyContestModel.Blocker blocker, bool isBadge)
		{
			this.name = blocker.name;
			this.need = blocker.quantity;
			this.reqType = isBadge ? ReqType.badge : ReqType.rarity;
		}
	}

	public void setState(Closet closet, int cardsNeeded, int cardsWeHave, string badgeName, bool isBadge)
	{
		this.filterParent = closet;
		this.numbersTexts.text = string.Format("{0}/{1}", cardsWeHave, cardsNeeded);
		valuesWeHave = cardsWeHave;
		valueNeeded = cardsNeeded;
		valueChecking = badgeName;
		// The two checkboxes are mutually exclusive: 3 of 3 shows checkboxOn, and 2 of 3 shows
		// checkboxOff.
		this.checkboxOn.SetActive(cardsWeHave >= cardsNeeded);
		this.checkboxOff.SetActive(cardsWeHave < cardsNeeded);
		this.name.gameObject.SetActive(isBadge);
		this.badgeIcon.gameObject.SetActive(isBadge);
		this.badgeName = badgeName;

		if (isBadge)
		{
			name.text = _.lockit.Get("badge_" + badgeName, _.language);
			// In the badge case this text gets the badge name plus extra characters, and its
			// renderer is turned off, so it is set but not drawn; the width copy below still reads
			// this widget.
			rarityTexts.text = _.lockit.Get("badge_" + badgeName, _.language) + "aa";
			rarityTexts.GetComponent<Renderer>().enabled = false;
			SetTexture(BadgesItemContainer.getBadgeTexture(badgeName));
		}
		else
		{
			rarityTexts.GetComponent<Renderer>().enabled = true;
			this.rarityTexts.text = _.lockit.Get("rarity_" + badgeName, _.language).ToLower();
			this.rarityTexts.colorPrefab = _.gameModel.itemlevel.getFontStyleForRarity(badgeName);
			this.rarityTexts.SetAll(false);
		}

		// Gives the row's grandparent widget the width of the rarity text widget, in both
		// branches.
		this.gameObject.transform.parent.parent.GetComponent<Chui.AnchoredWidget>().Width = rarityTexts.GetComponent<AnchoredWidget>().Width;

		Util.GetEventHandlers(gameObject).onClicked.Set(delegate(TouchInfo d)
		                                                {
			setClikAction();
			return true;
		});


	}

	public void setClikAction()
	{
		// The selection is flipped first, so ChangeFilters receives the new state.
		selectedEnabled(!isSelected);
		filterParent.ChangeFilters(isSelected, this.badgeName);
	}

	public void selectedEnabled(bool enabled)
	{
		isSelected = enabled;
		backgroundSelected.SetActive(isSelected);
		this.gameObject.GetComponent<Renderer>().enabled = !isSelected;
	}

	public void clearValues()
	{
		// Only the display is reset; valuesWeHave keeps its last value.
		numbersTexts.text = string.Format("{0}/{1}", 0 , this.valueNeeded);
		checkboxOn.SetActive(false);
		checkboxOff.SetActive(true);
	}

	public void setValues(string valueToUpdate, int cardsWeHave)
	{
		// Rows share updates, and any key other than the one given to setState is ignored.
		if(!valueToUpdate.Equals(valueChecking))
			return;
		valuesWeHave = cardsWeHave;
		this.numbersTexts.text = string.Format("{0}/{1}", cardsWeHave, this.valueNeeded);

		this.checkboxOn.SetActive(cardsWeHave >= valueNeeded);
		this.checkboxOff.SetActive(cardsWeHave < valueNeeded);
	}

	private void SetTexture(Texture icon)
	{
		if (badgeIcon != null)
		{
			badgeIcon.GetComponent<Renderer>().material.mainTexture = icon;
			badgeIcon.material = badgeIcon.GetComponent<Renderer>().material;
		}
	}
}
