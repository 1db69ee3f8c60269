/*
 * Base for a profile section that pages through DynamicSlots with left and right arrows.
 * Subclasses override Init to fill it from a profile response and call CheckButtonsVisiblity to
 * show only the arrows slotsManager allows.
 */
using UnityEngine;

public class ProfileElement : MonoBehaviour
{
	public DynamicSlots slotsManager;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public PetTextContent blankText;
	private void Start()
	{
		// Auto-resize is turned off on each arrow before its collider is widened with mulX(5f).
		this.leftArrow.GetComponent<Chui.AnchoredWidget>().isColliderAutoResizeEnabled = false;
		this.leftArrow.GetComponent<BoxCollider>().size = this.leftArrow.GetComponent<BoxCollider>().size.mulX(5f);
		this.rightArrow.GetComponent<Chui.AnchoredWidget>().isColliderAutoResizeEnabled = false;
		this.rightArrow.GetComponent<BoxCollider>().size = this.rightArrow.GetComponent<BoxCollider>().size.mulX(5f);
		this.blankText.text = string.Empty;
	}
	protected void CheckButtonsVisiblity()
	{
		this.leftArrow.SetActive(this.slotsManager.CanGoLeft());
		this.rightArrow.SetActive(this.slotsManager.CanGoRight());
	}
	public virtual void Init(ProfileInformationResponse informations)
	{
	}
}
