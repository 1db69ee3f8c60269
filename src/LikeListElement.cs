/*
 * One row of the like list: the nested Data copies a liker's fields for the scroll, and
 * setOnGameObject passes it to Init on the row, which fills the name, paw count, avatar and date.
 * A tap that barely moved opens the liker's profile and then runs the action given by
 * SetOnClickAction.
 */
using UnityEngine;
using Chui;
using System;

public class LikeListElement : MonoBehaviour 
{
	public PetTextContent pawValueText;
	public PetTextContent nameText;
	public PetTextContent timeText;
	public QuadContent ribbonBig;
	public QuadContent avatarImage;
	public QuadContent facebookIcon;
	public Avatar  avatar;
	public Texture defaultAvatar;
	public GameObject back;
	public DragListener dragListener;

	private float touchDuration;
	private Data likerData;
	private bool isFacebook;

	public class Data : DynamicScrollData
	{
		public int playerId;
		public int pawsCount;
		public string name;
		public string facebookId;
		public bool realFriend;
		public string timestamp;

		public Data(Liker liker)
		{
			playerId = liker.id;
			// Paw count arrives as a string; int.Parse throws FormatException if it is not a whole
			// number.
			pawsCount = int.Parse(liker.stars);
			name = liker.name;
			facebookId = liker.facebookId;
			realFriend = liker.realFriend;
			timestamp = liker.timestamp;
		}
		
		public override void setOnGameObject(GameObject toSet)
		{
			LikeListElement likeListElement = toSet.GetComponent<LikeListElement>();
			if (likeListElement != null)
			{
				likeListElement.Init(this);
			}
		}
		
		/// <summary>
		/// Equality is by player id alone; every other field is ignored.
		/// </summary>
		public override bool equals(DynamicScrollData check)
		{
			return playerId == (check as LikeListElement.Data).playerId;
		}
	}
	
	// Setters
	public void SetOnClickAction(Action action)
	{
		gameObject.GetEventHandlers().onClicked.Set(ti =>
		{
			// A touch that moved 0.1 or more counts as a drag, not a tap, and nothing happens
			// before Init has set the liker data.
			if (ti.DistanceFromStart < 0.1f && likerData != null)
			{
				OpenUserProfile();
				if (action != null) action();
			}
			return true;
		});
	}

	void OpenUserProfile()
	{
		UserProfile profile = _.windowManager.OpenWindow(_.WindowsCatalogue.userProfile).GetComponent<UserProfile>();
		profile.Init(likerData.playerId, string.Empty, CommentScrollElement.Type.ProfileLike);
		_.windowManager.RepositionBlende();
	}

	public void Init(Data data)
	{
		likerData = data;
		isFacebook = data.realFriend;

		// A null name is shown as an empty string.
		nameText.text = string.IsNullOrEmpty(data.name) ? string.Empty : data.name;

		facebookIcon.gameObject.SetActive(isFacebook);
		pawValueText.text = data.pawsCount.ToString();
		
		// Only entries marked as real friends show the Facebook icon and load an avatar by
		// Facebook id; all others get the default texture.
		if (isFacebook)
		{
			avatar.Init(data.facebookId);
		}
		else
		{
			avatar.SetIcon(defaultAvatar);
		}

		timeText.text = "[icon:hearth] " + Utilities.GetDateTimeFromString(data.timestamp).ToShortDateString();
	}
}
