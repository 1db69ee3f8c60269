/*
 * Shows one photo with its like, score and comment counters, and a comment list that slides over
 * the photo. Init must run first: it stores the photo data, wires the touch handlers and builds
 * one comment row per stored comment. It then asks the server for the commentators' details to
 * fill those rows. Switching pages starts a MoveCommentsAnimation, which Update advances each
 * frame until it reports completion. InformAboutComment adds a newly posted comment both on screen
 * and to the data it came from.
 */
using UnityEngine;

public class PhotoWindow : MonoBehaviour
{
	public PetButton closeButton;
	public Chui.QuadContent photoContent;
	public GameObject likeButton;
	public GameObject likeButtonButton;
	public GameObject commentField;
	public PetTextContent likesCounter;
	public GameObject likeslistShower;
	public PetTextContent scoreCounter;
	public PetTextContent commentCounter;
	/// <summary>
	/// Set by Init and read by the like handler, the comment insertion and the likers and
	/// comment-input windows, so those need Init to have run.
	/// </summary>
	private BestPhotoElement.Data data;
	/// <summary>
	/// Starts true, so the first ChangePage switches to the comments view; each later call flips it
	/// back.
	/// </summary>
	private bool isPhotoActive = true;
	/// <summary>
	/// Stays true until Init compares the photo owner with the local player.
	/// </summary>
	private bool isItMine = true;
	public GameObject photoPage;
	public GameObject commentPage;
	public GameObject sendCommentClickableArea;
	public PetTextContent underPhotoText;
	public Chui.QuadContent commentsArrow;
	public GameObject commentPrefab;
	public GameObject commentsContainer;
	public System.Action onCloseDelegate;
	public Avatar avatar;
	public PetTextContent nick;
	public bool isMoving;
	public MoveCommentsAnimation moveAnimation;
	
	public void Init(BestPhotoElement.Data data, Texture photo, System.Action onCloseDelegate)
	{
		_.windowManager.RepositionBlende();
		this.data = data;
		this.onCloseDelegate = onCloseDelegate;
		this.InitButtons();
		this.SetPhotoOnQuadContent(photo);
		this.likesCounter.text = this.data.likesCounter.ToString();
		this.scoreCounter.text = string.Format("[icon:star] {0}", this.data.scoreCounter);
		this.commentCounter.text = this.data.commentCounter.ToString();
		// int.Parse throws if playerId is not a plain integer, which stops Init before the comment
		// rows are built.
		this.isItMine = (_.player.id == int.Parse(this.data.playerId));
		// The like button shows only when the local player's id string is not among the likers and
		// the photo belongs to someone else.
		this.likeButtonButton.gameObject.SetActive(!this.data.likers.Contains(_.player.id.ToString()) && !this.isItMine);
		this.CreateCommentsItems();
		// Nick and avatar show the local player, whoever owns the photo.
		this.nick.text = _.player.playerData.name;
		this.avatar.Init("me");
		return;
	}

	void CreateCommentsItems()
	{
		// A null comment list leaves the container empty and skips the commentator request.
		if (null == this.data.comments)
		{
			return;
		}
		// Sorts newest first by the parsed timestamps.
		this.data.comments.Sort((ProfileInformationResponse.Comment bob, ProfileInformationResponse.Comment alice) => long.Parse(alice.timestamp).CompareTo(long.Parse(bob.timestamp)));
		PetPackLayout petPackLayout = this.commentsContainer.GetComponent<PetPackLayout>();
		foreach (ProfileInformationResponse.Comment comment in this.data.comments)
		{
			GameObject item = this.CreateAndAttachComment(comment.player, comment.comment, comment.timestamp);
			petPackLayout.AddItemToLayout(item, false);
		}
		petPackLayout.Revalidate();
		this.AskForCommentators();
	}
	void OpenLikersList()
	{
		_.windowManager.OpenWindow(_.WindowsCatalogue.likersList).GetComponent<LikeList>().Init(this.data.id, true, _.player.id);
	}

	private void AskForCommentators()
	{
		// Reads data.comments without a null check, so it is only reached from CreateCommentsItems
		// after that method's null test.
		if (this.data.comments.Count > 0)
		{
			_.endpoints.GetMultipleBasicInfo(this.data.getCommentatorsIds(), delegate(FriendsResponse response)
			{
				PetPackLayout layout = this.commentsContainer.GetComponent<PetPackLayout>();
				// Item 0 is skipped and row i is paired with friends[i - 1], so the response must
				// list commentators in the same order as the sorted rows; with three comments,
				// rows 1 to 3 take friends 0 to 2.
				for (int i = 1; i < layout.itemsToPack.Count; i++)
				{
					layout.itemsToPack[i].GetComponent<CommentScrollElement>().SetPlayer(response.friends[i - 1]);
				}
			});
		}
	}
	private GameObject CreateAndAttachComment(string playerId, string commentText, string timestamp)
	{
		GameObject commentObject = UnityEngine.Object.Instantiate(this.commentPrefab);
		commentObject.transform.position = Vector3.zero;
		commentObject.GetComponent<CommentScrollElement>().Init(playerId, commentText, timestamp, string.Empty);
		// Scale is reset after parenting, because assigning transform.parent keeps world scale and
		// the row would otherwise take on the container's scale.
		commentObject.transform.parent = this.commentsContainer.transform;
		commentObject.transform.localScale = Vector3.one;
		// Rows are named by timestamp, so two comments with the same timestamp get the same name.
		commentObject.name = "Com" + timestamp;
		return commentObject;
	}
	private void InitButtons()
	{
		this.closeButton.OnClicked.Set(delegate(Chui.TouchInfo d)
		{
			this.CloseMe();
			return true;
		});
		this.likeButtonButton.GetComponent<PetButton>().OnClicked.Set(delegate(Chui.TouchInfo d)
		{
			// Taps are ignored once the button is hidden.
			if (!this.likeButtonButton.activeSelf)
			{
				return true;
			}
			// Only the label shows the extra like; data.likesCounter keeps its loaded value, and
			// LikeCreation's result is not waited for.
			this.likesCounter.text = (this.data.likesCounter + 1).ToString();
			_.endpoints.LikeCreation(this.data.id);
			this.likeButtonButton.gameObject.SetActive(false);
			return true;
		});
		Chui.Util.GetEventHandlers(this.commentField).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			this.ChangePage();
			return true;
		});
		Chui.Util.GetEventHandlers(this.sendCommentClickableArea).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			// Opening the input also flips the page through SetCommentPageActive.
			this.OpenCommentInput();
			this.SetCommentPageActive();
			return true;
		});
		Chui.Util.GetEventHandlers(this.likeslistShower).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			this.OpenLikersList();
			return true;
		});
	}
	/// <summary>
	/// Both helpers only call ChangePage, so each flips the current page rather than forcing the
	/// named one.
	/// </summary>
	private void SetPhotoPageActive()
	{
		this.ChangePage();
	}
	private void SetCommentPageActive()
	{
		this.ChangePage();
	}
	public void ChangePage()
	{
		this.isPhotoActive = !this.isPhotoActive;
		this.AnimateCommentsContainer();
		// While comments show, the label offers the photo, and the reverse; the arrow is flipped
		// in the comments view.
		this.underPhotoText.text = ((!this.isPhotoActive) ? _.lockit.Get("photo_details_show_photo", _.language, null) : _.lockit.Get("photo_details_show_comments", _.language, null));
		this.commentsArrow.vFlip = !this.isPhotoActive;
	}
	private void OpenCommentInput()
	{
		CommentInput commentInput = _.windowManager.OpenWindow(_.WindowsCatalogue.commentInput).GetComponent<CommentInput>();
		commentInput.Init(this.data.id);
	}
	/// <summary>
	/// The animation gets -distance. On the photo page that is minus the top anchor offset; on the
	/// comments page it is the offset less 1.3 container heights, negated. For example, offset 10
	/// and height 100 give distance -120, so 120 is passed, and on return -10 is passed.
	/// </summary>
	private void AnimateCommentsContainer()
	{
		float distance = 0f;
		if (this.isPhotoActive)
		{
			distance = this.commentsContainer.GetComponent<Chui.AnchoredWidget>().topAnchor.offset;
		}
		else
		{
			distance = this.commentsContainer.GetComponent<Chui.AnchoredWidget>().topAnchor.offset - this.commentsContainer.GetComponent<Chui.AnchoredWidget>().Height * 1.3f;
		}
		// A new animation replaces any running one, and setting isMoving restarts the per-frame
		// updates.
		this.moveAnimation = new MoveCommentsAnimation(this.commentsContainer, 1f, -distance, null, null);
		this.isMoving = true;
	}
	private void Update()
	{
		if (this.moveAnimation != null && this.isMoving)
		{
			// Do returning true ends the move, which clears isMoving and stops further calls.
			this.isMoving = !this.moveAnimation.Do(Time.deltaTime);
		}
	}
	private void CloseMe()
	{
		// The close callback runs before the window is closed.
		if (this.onCloseDelegate != null)
		{
			this.onCloseDelegate();
		}
		_.windowManager.CloseWindow(base.gameObject);
	}
	public void SetPhotoOnQuadContent(Texture photo)
	{
		// The texture goes into the renderer's material under _Diffuse, and that material is
		// handed to the QuadContent before it revalidates.
		this.photoContent.GetComponent<Renderer>().material.SetTexture("_Diffuse", photo);
		this.photoContent.material = this.photoContent.GetComponent<Renderer>().material;
		this.photoContent.Revalidate();
	}
	public void InformAboutComment(string playerId, string commentText, string timestamp)
	{
		GameObject commentObject = this.CreateAndAttachComment(playerId, commentText, timestamp);
		// The new row gets the local player's details directly, with no server lookup as in
		// AskForCommentators.
		commentObject.GetComponent<CommentScrollElement>().SetPlayer(new Friend(_.player.id, _.player.playerData.name, _.player.playerData.stars.ToString(), "me"));
		// Inserting at index 1 places it right after the first packed item, which is the top of
		// the newest-first list.
		this.commentsContainer.GetComponent<PetPackLayout>().InsertItemToLayout(commentObject, 1, true);
		ProfileInformationResponse.Comment comment = new ProfileInformationResponse.Comment(playerId, commentText, timestamp);
		if (this.data != null)
		{
			// A creation that is not in the last loaded profile's creationHistory (another profile
			// opened since, e.g. from the likers list) takes the comment in its own list.
			ProfileInformationResponse.CreationData profileCreation = UserProfile.profileData.creationHistory.Find((ProfileInformationResponse.CreationData creationData) => creationData.id == this.data.id);
			if (profileCreation != null)
			{
				profileCreation.AddComment(comment);
			}
			else
			{
				this.data.comments.Add(comment);
			}
			// The counter label is refreshed from data after the comment is stored.
			this.commentCounter.text = this.data.commentCounter.ToString();
		}
	}
}
