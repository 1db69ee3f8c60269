/*
 * Fills a profile window's header: name, paw score, like counter, avatar and five stat tiles. Init
 * wires the buttons and shows "-" placeholders, and InitializeValues later stores the response and
 * replaces them with real values. The like button stays hidden until InitializeValues decides it
 * may show. The playerData property reads through the stored response, so handlers that use it
 * depend on that call having happened.
 */
using System;
using UnityEngine;

public class ProfileHeader : MonoBehaviour
{
	public PetTextContent playerName;
	public PetTextContent playerScoreText;
	public PetTextContent petLikesCounter;
	public GameObject likeButton;
	public GameObject openLikeListButton;
	public GameObject avatarImage;
	public GameObject backButton;
	public GameObject statsContainer;
	public GameObject[] statsItemsInjectors;
	public UserProfile profileWindow;
	/// <summary>
	/// Paired by index with statsItemsInjectors: 0 pets, 1 friends, 2 ranking, 3 items, 4 BC. Both
	/// arrays need at least five entries.
	/// </summary>
	public Texture[] statsItemTextures;
	private int playerId;
	private ProfileInformationResponse profileInformation;
	/// <summary>
	/// Throws a null reference if read before InitializeValues has stored a response.
	/// </summary>
	private PlayerData playerData
	{
		get
		{
			return this.profileInformation.playerData;
		}
	}
	public void Init(UserProfile profileWindow, int playerId)
	{
		this.profileWindow = profileWindow;
		this.playerId = playerId;
		this.SetButtons();
		this.InitEmpty();
	}
	public void SetButtons()
	{
		Chui.Util.GetEventHandlers(this.backButton).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			this.CloseMe();
			return true;
		});
		Chui.Util.GetEventHandlers(this.likeButton).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			// This handler is reachable only after InitializeValues has made the button visible,
			// so playerData is set by then.
			_.endpoints.LikeProfile(this.playerData.id.ToString());
			this.likeButton.SetActive(false);
			// Shows the loaded like count plus one, or 1 when there was no list; the stored list
			// itself is left unchanged.
			this.petLikesCounter.text = (null == this.profileInformation.profileLikes) ? "1" : (this.profileInformation.profileLikes.Count + 1).ToString();
			return true;
		});
		Chui.Util.GetEventHandlers(this.openLikeListButton).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			this.OpenLikersList();
			return true;
		});
		// Hidden from the start, and only InitializeValues may show it.
		this.likeButton.SetActive(false);
	}
	public void SetIcon(Texture texture)
	{
		// A null texture leaves the current avatar as it is.
		if (null != texture)
		{
			this.avatarImage.GetComponent<Chui.QuadContent>().material = this.avatarImage.GetComponent<Renderer>().material;
			this.avatarImage.GetComponent<Chui.QuadContent>().material.SetTexture("_Diffuse", texture);
		}
	}
	private void InitEmpty()
	{
		this.playerName.text = "-";
		this.playerScoreText.text = string.Format("[icon:paw] {0}", "-");
		this.petLikesCounter.text = "-";
		this.SetPetsValues("-");
		this.SetFriendsValues("-");
		this.SetRankingValues("-");
		this.SetItemsValues("-");
		this.SetBCValues("-");
	}
	public void InitializeValues(ProfileInformationResponse profileInformationResponse)
	{
		this.profileInformation = profileInformationResponse;
		this.SetFriendsValues(profileInformationResponse.friendsCount);
		this.SetRankingValues((!string.IsNullOrEmpty(profileInformationResponse.playerRank)) ? profileInformationResponse.playerRank : "-");
		this.SetBCValues(profileInformationResponse.bcCounter);
		this.playerName.text = profileInformationResponse.name;
		this.playerScoreText.text = string.Format("[icon:paw] {0}", profileInformationResponse.paws);
		this.SetAvatar();
		// A missing likes list counts as zero likes.
		this.petLikesCounter.text = (null == profileInformationResponse.profileLikes) ? "0" : profileInformationResponse.profileLikes.Count.ToString();
		this.SetPetsValues(this.playerData.getAllPetsEver().Count.ToString());
		this.SetItemsValues(this.playerData.sharedItems.Count.ToString());
		// The like button appears when the local player's id is not among the likes and the
		// profile belongs to someone else, so viewing your own profile keeps it hidden.
		if (null == profileInformationResponse.profileLikes || !profileInformationResponse.profileLikes.Contains(_.player.playerData.id.ToString()))
		{
			if (profileInformationResponse.playerData.id != _.player.id)
			{
				this.likeButton.SetActive(true);
			}
		}
	}
	private void SetAvatar()
	{
		// Nothing loads unless an avatar object exists and fb reports a login. The own profile
		// loads the local picture through a callback, and other profiles use their fbId when it is
		// present.
		if (null != this.avatarImage && _.fb.IsLoggedIn)
		{
			if (this.profileInformation.playerData.id == _.player.id)
			{
				_.fb.LoadMyPicture(delegate(Texture texture)
				{
					this.SetIcon(texture);
				});
			}
			else if (!string.IsNullOrEmpty(this.profileInformation.fbId))
			{
				this.avatarImage.GetComponent<Avatar>().Init(this.profileInformation.fbId);
			}
		}
	}
	private void OpenLikersList()
	{
		_.windowManager.OpenWindow(_.WindowsCatalogue.likersList).GetComponent<LikeList>().Init(this.playerId.ToString(), false, _.player.id);
	}
	private void SetPetsValues(string value)
	{
		this.statsItemsInjectors[0].GetComponentInChildren<ProfilStatItem>().Init(this.statsItemTextures[0], value);
	}
	private void SetFriendsValues(string value)
	{
		this.statsItemsInjectors[1].GetComponentInChildren<ProfilStatItem>().Init(this.statsItemTextures[1], value);
		// The friends tile stays clickable even in placeholder state; OpenFriendsList does nothing
		// then, as profileInformation is still null.
		this.statsItemsInjectors[1].GetComponentInChildren<ProfilStatItem>().SetButtonAction(this.OpenFriendsList);
	}
	private void SetRankingValues(string value)
	{
		this.statsItemsInjectors[2].GetComponentInChildren<ProfilStatItem>().Init(this.statsItemTextures[2], value);
	}
	private void SetItemsValues(string value)
	{
		this.statsItemsInjectors[3].GetComponentInChildren<ProfilStatItem>().Init(this.statsItemTextures[3], value);
	}
	private void SetBCValues(string value)
	{
		this.statsItemsInjectors[4].GetComponentInChildren<ProfilStatItem>().Init(this.statsItemTextures[4], value);
	}
	private void CloseMe()
	{
		_.windowManager.CloseWindow(this.profileWindow.gameObject);
	}
	private void OpenFriendsList()
	{
		// Only the viewer's own profile opens the friends list, and this header's window is closed
		// before the list opens.
		if (null != this.profileInformation && this.profileInformation.playerData.id == _.player.playerData.id)
		{
			this.CloseMe();
			FriendsList friendsList = _.windowManager.OpenWindow(_.WindowsCatalogue.friendsList).GetComponent<FriendsList>();
			if (null != friendsList)
			{
				friendsList.Init(this.profileInformation.playerData.id);
			}
		}
	}
}
