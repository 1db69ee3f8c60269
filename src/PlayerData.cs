using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class will store all data about the player.
/// </summary>
public class PlayerData
{
	/// <summary>
	/// This struct contains information about items that needs to be show on UI
	/// <c>isUnlocked</c> The item has been unlocked and the player has some card to wear
	/// <c>ownedCards</c> Number of cards player has.
	/// </summary>
	public struct ItemQuanity
	{
		public bool isUnlocked;
		public int ownedCards;
		
		public ItemQuanity(bool isUnlocked, int number)
		{
			this.isUnlocked = isUnlocked;
			this.ownedCards = number;
		}
	}

	public class Reward
	{
		public string name;
		public string state;
	}

	public class PetChooserData{
		public ClothesModel clothes;
		public bool isMaxed;
	}

	/// <summary>
	/// This method will be used to get the facebook reward if there is one
	/// </summary>
	/// <returns>The facebook reward.</returns>
	public Reward GetFacebookReward()
	{
		foreach(Reward rw in rewards)
		{
			if(rw.name == "facebook")
				return rw;
		}
		return null;
	}
	/// <summary>
	/// Converts a specific clothes from a pet to array.
	/// Usually used when sending redquest to server
	/// </summary>
	/// <returns>The to array.</returns>
	/// <param name="pet">Pet.</param>
	public int[] clothesToArray(string pet)
	{
		// Order is head, body, legs, thingy, island; throws if the pet has no clothes entry.
		return new int[]{clothes[pet].head,clothes[pet].body,clothes[pet].legs,clothes[pet].thingy,clothes[pet].island};
	}

	/// <summary>
	/// Returns a list with the id s of the clothes for BC
	/// If pet not exist returns empty array
	/// </summary>
	/// <returns>List of clothes</returns>
	/// <param name="pet">Pet Id</param>
	public int[] clothesIdsForBC(string pet)
	{
		if (!clothes.ContainsKey (pet))
			return new int[0];
		// Same order as clothesToArray but without island.
		return new int[]{clothes[pet].head,clothes[pet].body,clothes[pet].legs,clothes[pet].thingy};
	}
	/// <summary>
	/// Gets the clothes stats.
	/// </summary>
	/// <returns>The clothes stats.</returns>
	/// <param name="pet">Pet.</param>
	public Dictionary<string, int> getClothesStats(string pet)
	{
		return clothes [pet].getClothesStats ();
	}

	///<summary>
	////getAllClothesEver
	///<summary>
	public List<ClothesModel> getAllClothesEver()
	{
		List<ClothesModel> clothesList = new List<ClothesModel>();
		foreach(KeyValuePair<string,ClothesModel> pair in clothes )
		{
			clothesList.Add(pair.Value);
		}
		return clothesList;
	}

	/// <summary>
	/// Gets the clothes ever of a certain pet
	/// </summary>
	/// <returns>The clothes of that specific pet</returns>
	/// <param name="pet">Pet</param>
	public ClothesModel getClothesOfPet(string petId)
	{
		if (clothes.ContainsKey (petId)) 
		{
			return clothes[petId];
		}
		// A missing pet yields a fresh empty model that is not stored.
		return new ClothesModel();
	}

	/// <summary>
	/// Gets the level of item.
	/// </summary>
	/// <returns>The level of item.</returns>
	/// <param name="uniqueID">Unique ID.</param>
	public int getLevelOfItem(int uniqueID)
	{
		int value = 0;
		if(sharedItemsLevels != null)
		{
			sharedItemsLevels.TryGetValue(uniqueID.ToString(),out value);
		}
		return value;
	}
	/// <summary>
	/// Gets the numbers of avaible shared items.
	/// </summary>
	/// <returns>The numbers of avaible shared items.</returns>
	public ItemQuanity getNumberOfAvaibleSharedItems(int uniqueID)
	{
		int value = 0;
		// isUnlocked is true whenever the id is present, even with a count of zero.
		bool isUnlocked = sharedItems.TryGetValue(uniqueID.ToString(),out value) ;
		value = sharedItems.TryGetValue(uniqueID.ToString(),out value) ? value : 0;

		return new ItemQuanity(isUnlocked,value );

	}

	public MiniClothesModel getDestroyedItem(int itemLevel,UpgradeShop.PetUpgrades upgradePath)
	{
		// Returns null when no destroyed item matches.
		return destroyedItems.Find(x => x.isThisIt(itemLevel,upgradePath));
	}

	public bool isThisClothDestroyed(int itemLevel,UpgradeShop.PetUpgrades upgradePath)
	{
		foreach(MiniClothesModel m in destroyedItems)
		{
			if(m.isThisIt(itemLevel,upgradePath))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Gets the minn level of item destruction.
	/// </summary>
	/// <returns>The minn level of item destruction.</returns>
	/// <param name="upgradePath">Upgrade path.</param>
	public int getMinLevelOfItemDestruction(UpgradeShop.PetUpgrades upgradePath)
	{
		List<MiniClothesModel> lst = destroyedItems.FindAll(x => upgradePath.fromString(x.i) == upgradePath);
		// Returns int.MaxValue when no destroyed item has this type.
		int value = int.MaxValue;
		for(int i = 0; i < lst.Count;i++)
		{
			if(value > lst[i].l)
			{
				value = lst[i].l;
			}
		}
		return value;
	}
	/// <summary>
	/// Gets the max level the item can be destroied
	/// </summary>
	/// <returns>The max level of item destruction.</returns>
	/// <param name="upgradePath">Upgrade path.</param>
	public int getMaxLevelOfItemDestruction(UpgradeShop.PetUpgrades upgradePath)
	{
		List<MiniClothesModel> lst = destroyedItems.FindAll(x => upgradePath.fromString(x.i) == upgradePath);
		// Returns int.MinValue when no destroyed item has this type.
		int value = int.MinValue;
		for(int i = 0; i < lst.Count;i++)
		{
			if(value < lst[i].l)
			{
				value = lst[i].l;
			}
		}
		return value;
	}

	public bool isCurrentPetWearing(int id)
	{
		return clothes[pet].CheckIfAnyIsThatValue(id);
	}
	/// <summary>
	/// Determines whether this instance is Beauty-Contest possible.
	/// On client we should only have the stuff that determine if the contest is possible.
	/// Since we get the ranking players from the server which is more up to date.
	/// </summary>
	/// <returns><c>true</c> if this instance is contest possible; otherwise, <c>false</c>.</returns>
	public bool isContestPossible()
	{
		// A contest is possible with more than one pet entry or a maxed current pet.
		return clothes.Count > 1 || upgrades.isMaxed;
	}

	public string[] getMyPets()
	{
		string[] petsIDs = new string[this.clothes.Keys.Count];
		this.clothes.Keys.CopyTo(petsIDs, 0);


		return petsIDs;
	}

	public Dictionary<string, PetChooserData> getAllPetsEver()
	{
		Dictionary<string,PetChooserData> petList = new Dictionary<string, PetChooserData>();

		foreach(KeyValuePair<string,ClothesModel> petClothes in clothes )
		{ 
			// The fake entry is never listed as a pet.
			if (petClothes.Key != "fake") 
			{
				// Pets other than the current one are taken as maxed; only the current pet uses
				// the upgrade state.
				bool maxed = true;
				if (petClothes.Key == pet) {
					maxed = upgrades.isMaxed;
				} 
				// Clothes are cloned so callers can change them without touching the player's
				// data.
				petList.Add(petClothes.Key,new PetChooserData(){clothes=petClothes.Value.Clone(),isMaxed = maxed});
			}
		}

		return petList;
	}
 
	/// <summary>
	/// TImed gift for new monetization
	/// </summary>
	/// <value>The gift.</value>
	public class TimedGift {
		public bool hasGift;				//if tials player has a Gift to claim
		public Gift gift;					//the gift content
		public float secondsLeft;			//Seconds left to claim the gift
	}

	public class Gift {
		public string modelId;
		public int sc;
		public int energy;
		public Dictionary<string,int> sharedItems;

		public Gift ()
		{
		}

		public Gift (string modelId, int sc, int energy)
		{
			this.modelId = modelId;
			this.sc = sc;
			this.energy = energy;
			// Only this constructor creates the card map; the empty one leaves it null, so
			// AddCardsToGiif needs this one first.
			this.sharedItems = new Dictionary<string, int> ();
		}

		public void AddCardsToGiif(string itemId, int count)
		{
			Utilities.addValueToDict (this.sharedItems, itemId, count);
		}
	}

	public class Card
	{
		public int card;
		public int amount;
	}

	/// <summary>
	/// Determines whether this instance has unread messages.
	/// </summary>
	/// <returns><c>true</c> if this instance has unread messages; otherwise, <c>false</c>.</returns>
	public bool hasUnreadMessages()
	{
		// A null inbox returns false at once, before the lost-currency check runs.
		if (inbox == null)
			return false;
		
		foreach (InboxResponse.MessageDescription description in inbox)
		{
			if (!description.read)
			{
				return true;
			}
		}

		//Check for loosing notification
		if (lostScNotification ()) {
			return true;
		}

		return false;
	}

	public bool lostScNotification()
	{
		return scBySadnessLost > 0;
	}



	//The ID of the player(this is the facebook id if it exist).
	public int id;
	//This is the name of the player.
	public string name;
	//This contains the pet for the masot current pet.
	public string pet;
	//This dictionary mesures ho many clothes has the player
	public Dictionary<string, ClothesModel> clothes;
	//This contains the upgrades of the player
	public UpgradesModel upgrades;
	//This contains all the meters that are being used in the game.
	public Dictionary<string, PetMeter> meters;
	//This is list of all rewards.
	public List<Reward> rewards;
	//The dictionary contains the id for the item card and the number of avaible ones for a player
	public Dictionary<string,int> sharedItems;
	//The dictionary contains the level of every item leveled up of the player
	public Dictionary<string,int> sharedItemsLevels;
	//The dictionary containts the state of the cloth(0-clean 1-dirty)
	public Dictionary<string,int> cleannessItemState;
	//This way we will know when was the last time the cloth was washed.(timestamp seconds) could be used for other cases as well
	public Dictionary<string,int> sharedItemsTimestamps;
	//This contains new given items
	public List <string> newSharedItems;
	//The likes from Beauty Contest of the pet.
	public int profilLikes;	
	//Stars you get from selling cloths
	public int stars;		
	//This indicates if the player can switch the pets or not.
	public bool switchPets;
	//This indicates the owned pets
	public int ownedPets;
	//This describes the status of the pet island status
	public List<MiniClothesModel> destroyedItems;
	//This presents the number of spins that the player has
	public int spins;
	//Tutorial state
	public bool tutorialFinished;
	//Settings
	public bool allowMultiplayerPush;			//Receives push for multiplayer notifications
	public bool allowPetNeedsPush;				//Receives push for pet need notifications
	public bool allowFriendsPush;				//Receives push for friend notifications
	public bool allowProfilePush;				//Receives push for profile visit
	//Inbox
	public List<InboxResponse.MessageDescription> inbox;
	//New commercial 2.0
	public TimedGift timedGift;
	public Gift scGift;
	public Gift hcGift;
	//This is how much sc player lost by lost energy 
	public int scBySadnessLost;
	//This is all watched commercials, string time, int commercial number in one session
	public List<int> watchedCommercials;
	//This is the next and last cards timelimit
	public float secondsToNewCards;
	//List of cards from different rarities
	public Dictionary<string,Card> cards;

	/// <summary>
	/// Gets the food.
	/// </summary>
	/// <value>The food.</value>
	public float Food{
		get{return meters["food"].value;}
	}
	/// <summary>
	/// Gets the play.
	/// </summary>
	/// <value>The play.</value>
	public float Play{
		get{return meters["play"].value;}
	}
	/// <summary>
	/// Gets the energy.
	/// </summary>
	/// <value>The energy.</value>
	public float Energy{
		get{return meters["energy"].value;}
	}
	/// <summary>
	/// Gets or sets the soft currency.
	/// </summary>
	/// <value>The soft currency.</value>
	public float SoftCurrency{
		get{return meters["softCurrency"].value;}
		set{meters["softCurrency"].value = value;}
	}
	/// <summary>
	/// Gets the clothes destrucion.
	/// </summary>
	/// <value>The clothes destrucion.</value>
	public float ClothesDestrucion{
		get{return meters["clothesDestruction"].value;}
	}
}
