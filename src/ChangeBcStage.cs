/*
 * Stores a pose for a beauty contest stage object and applies it. copyFromTransform records the
 * current local position, rotation and scale into the fields, and setOnThis writes them back and
 * hides the award box, award icon and gift box children when present.
 */
using UnityEngine;

public class ChangeBcStage : MonoBehaviour {

	public Vector3 bcStagePosition;
	public Vector3 rotation;
	public Vector3 scale;

	private Transform _petAnchor;
	public Transform petAnchor
	{
		get
		{
			// Found by child name on first read and cached; a value assigned through the setter is
			// returned instead.
			if(_petAnchor == null)
			{
				_petAnchor = gameObject.transform.FindChild("petCenter_pos");
			}
			return _petAnchor;
		}
		set
		{
			_petAnchor = value;
		}
	}
	private Transform _gadgetAnchor;
	public Transform gadgetAnchor
	{
		get
		{
			if(_gadgetAnchor == null)
				_gadgetAnchor = gameObject.transform.FindChild("petGadget_pos");
			return _gadgetAnchor;    
		}
		set
		{
			_gadgetAnchor = value;
		}
	}
	/// <summary>
	/// This public field hides the inherited name, and setOnThis refreshes it from the GameObject
	/// each time the pose is applied.
	/// </summary>
	public string name;

	public void setOnThis()
	{
		name = this.gameObject.name;
		this.gameObject.transform.position = bcStagePosition;
		this.transform.eulerAngles = rotation;
		this.transform.localScale = scale;
		Transform awardBoxHolder = this.gameObject.transform.FindChild("BCAwardBox");
		// Each child is optional, and a missing one is simply skipped.
		if (awardBoxHolder != null) 
		{
			awardBoxHolder.gameObject.SetActive(false);
		}
		Transform awardIcon = this.gameObject.transform.FindChild("awardIcon");
		if (awardIcon != null) 
		{
			awardIcon.gameObject.SetActive(false);
		}
		Transform giftBox = this.gameObject.transform.FindChild("giftBox");
		if (giftBox != null) 
		{
			giftBox.gameObject.SetActive(false);
		}
	}
	public void copyFromTransform()
	{
		bcStagePosition = this.transform.localPosition;
		rotation = this.transform.localEulerAngles;
		scale = this.transform.localScale;
	}
}
