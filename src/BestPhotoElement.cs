using UnityEngine;
using System.Collections.Generic;
using Chui;

/// <summary>
/// Profile section listing a player's photos by score (best) or by timestamp (new), paged by
/// arrows.
/// </summary>
public class BestPhotoElement : ProfileElement
{	private bool sortByScore = true;
	
	public PetTextContent title;

	public BestPhotoElement():base()
	{}

	/// <summary>
	/// The mode is stored before Init so the sort order and the blank text key both follow it.
	/// </summary>
	public void Init(ProfileInformationResponse informations, bool sortByScore)
	{
		this.sortByScore = sortByScore;
		Init(informations);
	}

	/// <summary>
	/// An empty history shows the blank text for the current mode; otherwise the text is cleared.
	/// CheckButtonsVisiblity is given as the slots callback and also called once, so the arrows
	/// match the first page.
	/// </summary>
	public override void Init(ProfileInformationResponse informations)
	{

		//getting the creations data
		List<Data> listOfCreationsData = getAllPhotosData(informations.creationHistory);


		//sorting both lists
		Data[] arrayOfCreaitingsData =  sortByScore?  getDataSortedByScore(listOfCreationsData) : 
										getDataSortedByTimestamp(listOfCreationsData);




		//creating list need to Init
		if(arrayOfCreaitingsData.Length == 0)
		{	blankText.text = @_.lockit.Get(sortByScore? "user_profile_best_photos_blank": "user_profile_new_photos_blank",@_.language);
				
				
			//the array is empty, so blackText'll be visible
		}
		else{
			//sth is wrong,  so the blanckText cannot be visible and the photos has to be
			blankText.text = string.Empty;
		}

		//giving them into the slotsManager and get over it
		slotsManager.InitializeWithItems(arrayOfCreaitingsData, 420f, CheckButtonsVisiblity);


		//checking the buttons
		CheckButtonsVisiblity();
		Chui.Util.GetEventHandlers(leftArrow).onClicked.Set(
			delegate(TouchInfo d) {
			slotsManager.goToNextPair(DynamicSlots.Dir.RIGHT); //next pair is leading accuratetly to right condition
			return true;});
		Chui.Util.GetEventHandlers(rightArrow).onClicked.Set(
			delegate(TouchInfo d) {
			slotsManager.goToNextPair(DynamicSlots.Dir.LEFT);
			return true;});
	}


	/// <summary>
	/// Finds the photo with id.
	/// </summary>
	/// <returns>The photo with identifier.</returns>
	/// <param name="creationId">Creation identifier.</param>
	public SinglePhotoElement findPhotoWithId(string creationId)
	{
		// Returns the first item with that creation id, or null; every managed item is expected to
		// hold a SinglePhotoElement.
		foreach(DynamicItem item in slotsManager.itemManager.managedItems)
		{
			SinglePhotoElement photoElement = item.GetComponentInChildren<SinglePhotoElement>();
			if(photoElement.GetCreationId() == creationId)
			{
				return photoElement;
			}
		}

		return null;
	}

	#region sorting methods

	#region sortig by Date
	private Data[] getDataSortedByTimestamp(List<Data> listOfCreations)
	{
		// Ascending by timestamp, e.g. 100 comes before 250. The string stored in Data is parsed
		// back to long.
		listOfCreations.Sort( 	delegate(Data bob, Data alice) {
			return long.Parse(bob.timestamp).CompareTo(long.Parse(alice.timestamp));
		}
							);

		return listOfCreations.ToArray();
	}

	#endregion

	#region sorting by Score

	/// <summary>
	/// Gets the data sorted by score for the whole array or just for some range.
	/// </summary>
	/// <returns>The data sorted by score.</returns>
	/// <param name="listOfCreations">List of creations.</param>
	private Data[] getDataSortedByScore(List<Data> listOfCreations)
	{
		listOfCreations.Sort( 	delegate(Data bob, Data alice) {
			// Descending by score, e.g. 7 comes before 3.
			return alice.scoreCounter - bob.scoreCounter;
		}
		);

		return listOfCreations.ToArray();
	}

	#endregion

	#endregion


	#region helpful methods

	private List<Data> getAllPhotosData(List<ProfileInformationResponse.CreationData> listOfCreations)
	{
		List<Data> returnedList =  new List<Data>();

		for(int i = 0; i< listOfCreations.Count; i++)
		{
			returnedList.Add(new Data(listOfCreations[i]));
		}

		return returnedList;
	}

	#endregion

	#region innerclass
	//just a little bit of a strange thing, but I need this
	public	class Data : DynamicScrollData
	{
		public string id;
		public string playerId;
		public string photoUrl;
		
		public int scoreCounter;
		public string timestamp;
		public List<string> likers;
		public List<ProfileInformationResponse.Comment> comments;

		public Data(ProfileInformationResponse.CreationData creationData)		
		{
			this.id 		= 	creationData.id;
			// Player id is the part before the first dot: "42.7" gives "42", and an id with no dot
			// gives the whole id.
			this.playerId 	= 	creationData.id.Split(new char[]{'.'})[0];
			this.photoUrl 	= 	creationData.photoUrl; 
			this.timestamp 	= 	creationData.timestamp.ToString();


			this.scoreCounter = creationData.totalScore;
			this.likers = creationData.likers;
			this.comments = creationData.comments;
		}


		public int likesCounter
		{
			// A null list counts as zero.
			get { return likers == null? 0 : likers.Count;}
		}

		public int commentCounter
		{
			get { return comments == null? 0 : comments.Count;}
		}

		/// <returns>The commentators identifiers.</returns>
		public int[] getCommentatorsIds()
		{
			int[] commentatorsIds = new int[comments.Count];
			for(int i = 0; i<commentatorsIds.Length;i++)
			{
				// Every commentator id must parse as int; int.Parse throws otherwise.
				commentatorsIds[i] = int.Parse(comments[i].player);
			}

			return commentatorsIds;
		}


		public override void setOnGameObject (GameObject toSet)
		{
			SinglePhotoElement photoElement;
			// Objects without a SinglePhotoElement are left untouched.
			if((photoElement = toSet.GetComponent<SinglePhotoElement>()) != null)
			{
				photoElement.Init(this);
			}
		}

		/// <summary>
		/// Always reports not equal, so no two items are treated as the same.
		/// </summary>
		public override bool equals (DynamicScrollData check)
		{
			return false;
		}
	}
	#endregion

}
