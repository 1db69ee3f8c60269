/*
 * Shows a scrollable, searchable list of invitable Facebook friends, lets the player tick them,
 * and sends invites in batches. Init fetches friends (or, when not logged in, builds 5000 random
 * entries). ProcessFacebookResponse drops friends already invited, matching by name, and wraps the
 * rest in FacebookFriendData, which setOnGameObject binds to FriendGameObject rows. Each row's
 * checkbox writes back to its data object and tells the selector, which unticks the select-all box
 * on any deselection. InviteSelected hands the ticked friends to an Inviter, whose finish callback
 * removes the newly invited names from allFriends and refreshes the scroll and progress bar.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// Per-friend row data kept in allFriends; the selected flag persists because
/// FriendGameObject.Initialize reads it back whenever the row is bound.
/// </summary>
public class FacebookFriendData : DynamicScrollData
{
	public string name;
	public string facebookId;
	public bool selected;

	public MultiFriendSelector overseer;

	public FacebookFriendData(InvitableFriend friend, bool selected, MultiFriendSelector overseer)
	{
		this.name = friend.name;
		this.facebookId = friend.id;
		this.selected = selected;
		this.overseer = overseer;
	}
	public FacebookFriendData(string name, string facebookId, bool selected, MultiFriendSelector overseer)
	{
		this.name = name;
		this.facebookId = facebookId;
		this.selected = selected;
		this.overseer = overseer;
	}

	/// <summary>
	/// Used by row checkboxes; the overseer only reacts to false, by unchecking select-all.
	/// </summary>
	public void SetSelectedAndInform(bool value)
	{
		this.selected = value;
		overseer.SelectionInform(value);
	}

	override public void setOnGameObject(GameObject toSet)
	{
		var friendGO = toSet.GetComponent<FriendGameObject>();

		friendGO.Initialize(this);
	}

	/// <summary>
	/// Two entries are equal when their Facebook ids match; the cast throws if check is a different
	/// DynamicScrollData type.
	/// </summary>
	override public bool equals(DynamicScrollData check)
	{
		return ((FacebookFriendData)check).facebookId.Equals(this.facebookId);
	}
}

/// <summary>
/// Row view for one FacebookFriendData; it shows and edits that object's selected flag.
/// </summary>
public class FriendGameObject : MonoBehaviour
{
	public PetTextContent nameText;

	public PetTextContent energyValueText;
	public FakeSliderButton checkBoxReal;

	FacebookFriendData data;

	public bool selected= false;

	public OutlineColorsContainer selectedStyle;
	public OutlineColorsContainer deselectedStyle;	

	private bool firstIinit = true;

	/// <summary>
	/// Called through FacebookFriendData.setOnGameObject; the energy text shows the configured
	/// fb_invite_energy bonus, e.g. 5 becomes "+5".
	/// </summary>
	public void Initialize(FacebookFriendData data)
	{
		this.data = data;
		nameText.text = data.name;
		energyValueText.text = string.Format("+{0}", _.gameModel.settings.global_settings.fb_invite_energy);
		selected = data.selected;

		checkBoxReal.SetState(data.selected);
		checkBoxReal.AddAction(() => {
			SetSelection(true);
		}, () => {
			SetSelection(false);
		});

		// The text refresh is skipped on the first Initialize and run on every later one.
		if(firstIinit == false) {
			StubornTextsSetting();
		}else{
			firstIinit = false;
		}
	}

	/// <summary>
	/// Checkbox callback: updates the data, and through it the selector, before refreshing the
	/// texts.
	/// </summary>
	void SetSelection(bool selected)
	{
		data.SetSelectedAndInform(selected);
		StubornTextsSetting();
	}

	void SetStyles(bool selected)
	{
		nameText.colorPrefab = energyValueText.colorPrefab = selected ? selectedStyle : deselectedStyle;
	}

	public void StubornTextsSetting()
	{
		nameText.SetAll(false);
		energyValueText.SetAll(false);
	}	
}

public class MultiFriendSelector : MonoBehaviour {
	public GameObject closeButton;
	public GameObject inviteButton;
	public GameObject selectAllCheckBox;
	private FakeSliderButton selectAllCheckBoxReal;

	public GameObject progress;

	public GameObject searchBar;
	private PetKeyboardInput searchBarInput;

	public PetTextContent headerText;
	public PetTextContent upperBarText;
	public PetTextContent barNumbers; 
	public PetTextContent underBarText;

	public PetTextContent textSearchText;

	public GameObject textNoFriendsToInvite;

	public GameObject sliderArea;
	public GameObject sliderObj;

	public DynamicScroll masterScroll;

	/// <summary>
	/// Friends not yet invited; it shrinks after each invite round and is the source for filtering,
	/// selection and the Inviter.
	/// </summary>
	public FacebookFriendData[] allFriends;
	/// <summary>
	/// Names, not ids, of friends already invited; allFriends is filtered against these by name.
	/// </summary>
	public List<string> invitedFriends;

	/// <summary>
	/// Filter results keyed by name followed by Facebook id, so matches come out in the order of
	/// that combined string.
	/// </summary>
	public SortedList<string,FacebookFriendData> sortingFriends;

	/// <summary>
	/// What the scroll currently shows; InitScrollWithData compares its length to skip redundant
	/// rebuilds.
	/// </summary>
	public FacebookFriendData[] currentyShownFriends;

	/// <summary>
	/// Last filter applied; an identical request is ignored.
	/// </summary>
	private string lastSearch = string.Empty;

	bool initialized = false;

	/// <summary>
	/// Used when not logged in to Facebook: 5000 entries with random strings as name and id.
	/// </summary>
	List<InvitableFriend> CreateRandomFriends()
	{
		List<InvitableFriend> response = new List<InvitableFriend>();

		for(int i = 0; i < 5000; i++)
		{
			response.Add(new InvitableFriend(Utilities.RandomString(), Utilities.RandomString(), null));
		}
		return response;
	}

	/// <summary>
	/// A null list yields an empty array; every entry starts selected, matching the select-all box
	/// that Start checks.
	/// </summary>
	FacebookFriendData[] ToFriendsData(List<InvitableFriend> friendList)
	{
		FacebookFriendData[] friendsData = new FacebookFriendData[friendList != null? friendList.Count : 0];

		for(int i = 0; i < friendsData.Length; i++)
		{
			friendsData[i] = new FacebookFriendData(friendList[i], true, this);
		}

		return friendsData;
	}

	/// <summary>
	/// Progress starts at zero; the logged-in path blocks input with a throbber until
	/// ProcessFacebookResponse disposes of it.
	/// </summary>
	public void Init()
	{
		SetProgressValues(0, 0);
		if(_.fb.IsLoggedIn) {
			_.windowManager.CreateThrobberAndBlockInput();
			_.fb.GetInvitableFriends((List<InvitableFriend> response) => {
				ProcessFacebookResponse(response);
			});
		}else {
			ProcessFacebookResponse(CreateRandomFriends());
		}
	}

	/// <summary>
	/// A null list is logged and input is unblocked, leaving the list empty; otherwise the
	/// already-invited list is fetched before anything is built.
	/// </summary>
	private void ProcessFacebookResponse(List<InvitableFriend> response)
	{
		if(response == null)
		{
			Debug.LogError("No FB response!!!");
			_.windowManager.DisposeThrobberAndEnableInput();
			return;
		}

		_.endpoints.GetInvitedFriends((InvitedFriendsResponse value) => {
			if(value.friends != null)
			{
				// Removal matches on display name, not on id.
				response.RemoveAll((InvitableFriend friend) => { return value.friends.Contains(friend.name); } );
			}

			allFriends = ToFriendsData(response);

			if(masterScroll != null)
			{
				// Setting this first makes all three lengths equal, but initialized is still
				// false, so the scroll is built.
				currentyShownFriends = allFriends;
				InitScrollWithData(allFriends);
			}
			int invitedCount = 0;
			if(value.friends != null)
			{
				invitedCount = value.friends.Count;
				invitedFriends = value.friends;
			}
			else
			{
				invitedFriends = new List<string>();
			}
			invitedFriends = value.friends;

			// Total is remaining plus invited; e.g. 30 left and 10 invited shows 10 of 40.
			SetProgressValues(allFriends.Length + invitedCount, invitedCount);
			InitSearchBar();

			inviteButton.GetComponent<PetButton>().OnClicked.Set((Chui.TouchInfo ti) => {
				InviteSelected();
				return true;
			});

			// With nobody left, the empty-list text is shown and the open stat is not sent.
			if(allFriends.Length == 0) {
				textNoFriendsToInvite.SetActive(true);
			}else{
				_.endpoints.SendStat("mfsOpen");
			}

			_.windowManager.DisposeThrobberAndEnableInput();
		});
	}

	/// <summary>
	/// Clearing the search first puts the full list back; the Inviter receives every ticked friend,
	/// whether or not the search was hiding it.
	/// </summary>
	private void InviteSelected()
	{
		textSearchText.text = string.Empty;
		FilterDataByString(string.Empty);
		Inviter inviter = new Inviter(allFriends.Length, GetSelectedFacebookIds(),
			(int sentInvites, string[] names) => {
				List<FacebookFriendData> newData = new List<FacebookFriendData>();

				if(invitedFriends == null)
					invitedFriends = new List<string>();

				invitedFriends.AddRange(names);

				foreach (FacebookFriendData friend in allFriends) {
					if(!invitedFriends.Contains(friend.name)) {
						newData.Add(friend);
					}
				}

				allFriends = newData.ToArray();

				InitScrollWithData(allFriends);
				SetProgressValues(allFriends.Length + invitedFriends.Count, invitedFriends.Count);

				if(allFriends.Length == 0) {
					textNoFriendsToInvite.SetActive(true);
				}
			}
		);

		inviter.StartInviting();
	}

	/// <summary>
	/// Collects every ticked entry of allFriends, in list order, as id/name pairs.
	/// </summary>
	List<Person> GetSelectedFacebookIds()
	{
		var response = new List<Person>();
		for(int i = 0; i < allFriends.Length; i++)
		{
			if(allFriends[i].selected == true)
				response.Add(new Person(allFriends[i].facebookId, allFriends[i].name));
		}

		return response;
	}

	/// <summary>
	/// Submit, edit, focus and defocus all re-filter; lastSearch stops repeated identical text from
	/// rebuilding the list.
	/// </summary>
	void InitSearchBar()
	{
		searchBarInput = textSearchText.GetComponent<PetKeyboardInput>();
		if(searchBarInput != null) {
			searchBarInput.onSubmit += (PetKeyboardInput ki) => FilterDataByString(ki.Text);
			searchBarInput.onEdit += (PetKeyboardInput ki) => FilterDataByString(ki.Text);
			searchBarInput.onFocus += (PetKeyboardInput ki) => FilterDataByString(ki.Text);
			searchBarInput.onDefocus += (PetKeyboardInput ki) => FilterDataByString(ki.Text);
		}
	}

	void FilterDataByString(string filterValue)
	{
		// Also skipped before friends arrive, while allFriends is still null.
		if(lastSearch == filterValue || allFriends == null)
			return;

		lastSearch = filterValue;
		

		// Empty or null text restores the full list.
		if(String.IsNullOrEmpty(filterValue))
		{
			InitScrollWithData(allFriends);
			return;
		}

		sortingFriends = new SortedList<string, FacebookFriendData>();

		for(int i = 0; i < allFriends.Length; i++) {
			// Case-insensitive substring match on the name, e.g. "an" matches "Anna" and "Dan".
			if(allFriends[i].name.ToUpper().Contains(filterValue.ToUpper())) {
				sortingFriends.Add(allFriends[i].name + allFriends[i].facebookId, allFriends[i]);
			}
		}
		
		var cleanArray = new FacebookFriendData[sortingFriends.Count];
		sortingFriends.Values.CopyTo(cleanArray, 0);

		InitScrollWithData(cleanArray);
	}

	/// <summary>
	/// Requires currentyShownFriends and allFriends to be non-null.
	/// </summary>
	void InitScrollWithData(FacebookFriendData[] data)
	{
		// Once initialized, the rebuild is skipped when the requested, shown and full lists all
		// have the same length, i.e. the full list is already on screen; only lengths are
		// compared.
		if( data.Length == currentyShownFriends.Length && 
		   currentyShownFriends.Length == allFriends.Length &&
		   initialized == true
		   )
			return;

		currentyShownFriends = data;

		masterScroll.Init(data, 150.0f);
		// The slider's bottom anchor moves from 0.95 at lerp 0 to -1.0 at lerp 1; e.g. 0.5 gives
		// 0.95 - 1.95*0.5 = -0.025.
		masterScroll.SetSlider(sliderObj, (float lerpValue, GameObject obj) => {
			obj.GetComponent<Chui.AnchoredWidget>().bottomAnchor.relative = Mathf.Lerp( 0.95f, -1.0f, lerpValue); }
		                       ,sliderArea.transform.parent.GetComponent<Chui.AnchoredWidget>().Height,false );
		// The slider area animates in when scrolling starts and out when it ends.
		masterScroll.SetOnStartDelegate(new Action(()=>{ this.ShowSlider(); } ));
		masterScroll.SetOnEndDelegate(new Action(()=>{ this.HideSlider(); } ));
		initialized = true;
	}

	void ShowSlider()
	{
		sliderArea.GetComponent<Animator>().SetTrigger("Show");
	}

	void HideSlider()
	{
		sliderArea.GetComponent<Animator>().SetTrigger("Hide");
	}

	/// <summary>
	/// The progress fill's rightAnchor runs from 0.1 to 1.0 with the invited share; e.g. 10 of 40
	/// gives 0.25, and 0.1 + 0.9*0.25 = 0.325.
	/// </summary>
	void SetProgressValues(int numberOfInviatableFriends, int invitatedFriends)
	{
		underBarText.text = _.lockit.Get("invites_multifriendselector", _.language, invitatedFriends, numberOfInviatableFriends);
		barNumbers.text = string.Format("{0}", invitatedFriends);
		
		progress.SetActive(numberOfInviatableFriends != 0);
		if(!progress.activeSelf) { // eleminate dividing by zero
			return;
		}
		progress.GetComponent<Chui.AnchoredWidget>().rightAnchor.relative = Mathf.Lerp( 0.1f, 1.0f, (float)invitatedFriends / numberOfInviatableFriends);
	}
	// Use this for initialization
	void Start () {
		// The select-all box starts checked because every entry starts selected; its two actions
		// tick or untick all friends.
		selectAllCheckBoxReal = selectAllCheckBox.GetComponentInChildren<FakeSliderButton>();
		if(selectAllCheckBoxReal != null)
		{
			selectAllCheckBoxReal.SetState(true);
			selectAllCheckBoxReal.AddAction(() => {
				SelectAllElements(true);
			}, () => {
				SelectAllElements(false);
			});
		}

		closeButton.GetComponent<Button>().SetClickListener((Chui.TouchInfo ti) => {
			_.windowManager.CloseWindow(this);
			});
	}

	/// <summary>
	/// Only a deselection matters: any unticked row unchecks select-all, while ticking a row never
	/// re-checks it.
	/// </summary>
	public void SelectionInform(bool value)
	{
		if(!value)
			selectAllCheckBoxReal.SetState(false);
	}

	/// <summary>
	/// Applies to all of allFriends, including rows hidden by the current search, then refreshes
	/// the visible rows so they show the new flags.
	/// </summary>
	void SelectAllElements(bool enable)
	{
		for(int i = 0; i < allFriends.Length; i++)
		{
			allFriends[i].selected = enable;
		}
		masterScroll.RevalidateVisbleElements();
	}

	public class Person
	{
		public string id;
		public string name;

		public Person(string id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}
	
	/// <summary>
	/// Sends invites in batches, starting each batch in the previous one's callback, and reports to
	/// the server once at the end.
	/// </summary>
	public class Inviter
	{
		/// <summary>
		/// count sums result.count over all batches; canceled holds only the last batch's flag;
		/// invitedGuys collects names from batches that were not cancelled.
		/// </summary>
		public int count;
		public bool canceled;
		public List<Person> guysToInvite;
		public Action<int,string[]> onFinish;
		public int totalNumber;
		public List<string> invitedGuys;


		/// <summary>
		/// totalNumber is passed on to the server in performEndActions; InviteSelected supplies the
		/// remaining friend count.
		/// </summary>
		public Inviter(int totalNumber, List<Person> toInvite, Action<int, string[]> onProcessFinish)
		{
			invitedGuys = new List<string>();
			this.totalNumber = totalNumber;
			guysToInvite = toInvite;
			count = 0;
			canceled = false;
			onFinish = onProcessFinish;
		}
		
		public void StartInviting()
		{
			// An empty list returns at once, so neither the server update nor onFinish happens.
			if(guysToInvite.Count == 0)
				return;

			sendInviteTo50();
		}
		
		/// <summary>
		/// Reports the totals, then shows either a reward modal or a plain success modal; onFinish
		/// runs only when that modal is dismissed.
		/// </summary>
		public void performEndActions()
		{
			_.windowManager.CreateThrobberAndBlockInput();

			_.endpoints.UpdateMultifriendselector(totalNumber, count, invitedGuys, (InvitationMultiResponse value) => {
				_.windowManager.DisposeThrobberAndEnableInput();

				// Information such as "rewardGranted.5" is split on dots and its second part
				// parsed as an energy amount; a missing or non-numeric second part makes int.Parse
				// or the index throw.
				if(value.information.Contains("rewardGranted"))
				{
					string[] reward = value.information.Split('.');
					var modal = _.windowManager.OpenWindow(_.WindowsCatalogue.RewardModalPopup).GetComponent<RewardModalPopup>();
					modal.SetUp(new RewardInformation[]{new RewardInformation(int.Parse(reward[1]),RewardType.Energy,0)}
					            ,RewardModalPopup.ButtonMode.OneButton,delegate() {
						_.windowManager.CloseWindow(modal);

						if(this.onFinish != null)
							onFinish(count, invitedGuys.ToArray());
					},modalBodyString:String.Empty);
				}
				else
				{
					var modalpopup = _.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>();
					modalpopup.Init(_.lockit.Get("fb_connect_succes_body", _.language, count),
					                delegate () {
						_.windowManager.CloseWindow(modalpopup.gameObject);

						if(this.onFinish != null)
							onFinish(count, invitedGuys.ToArray());
					});
				}
				if(count == 0 && canceled) {
					return;
				}
				
				if(count == 0 && !canceled) {
					return;
				}
			});
		}

		/// <summary>
		/// With more than 50 people, the first 49 are sent and the callback removes them; otherwise
		/// all are sent. E.g. 120 people give batches of 49, 49 and 22, then performEndActions.
		/// </summary>
		public void sendInviteTo50()
		{
			List<Person> toSend = null;

			bool needRecursive = false;
			if(guysToInvite.Count > 50)
			{
				toSend = guysToInvite.GetRange(0,49);
				needRecursive = true;
			}
			else
			{
				toSend = guysToInvite;
			}

			string[] toSendIds = toSend.ConvertAll(new Converter<Person, string>((person) => { return person.id; } )).ToArray();
			string[] toSendNames = toSend.ConvertAll(new Converter<Person, string>((person) => { return person.name; } )).ToArray();

			_.fb.InviteThisGuys(toSendIds, (FacebookWrapper.InvitableFriendsResult result) => {
				string[] copyValues = new string[toSendNames.Length];
				toSendNames.CopyTo(copyValues, 0);

				// Removes exactly the batch just sent, the same range that GetRange took above.
				if(needRecursive) {
					guysToInvite.RemoveRange(0,49);
				}else {
					guysToInvite.Clear();
				}

				count += result.count;
				canceled = result.cancelled;

				// Names from a cancelled batch are not recorded, though its count is still added.
				if(!result.cancelled) {

					foreach(var guy in copyValues)
					{
						invitedGuys.Add(guy);
					}
				}


				// Recursion goes through the invite callback, so batches run one at a time.
				if(guysToInvite.Count > 0)
					sendInviteTo50();
				else
					performEndActions();
				});
		}
	}
}
