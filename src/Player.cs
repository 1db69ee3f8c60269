using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class should contain the player's information and basic behaviour.
/// It should also get reffeances to important location
/// </summary>
public class Player
{
	//This is the player's name. for now it's set to be Player since there is no other option.
	public string name;
	//This is where we keep the data about the player from the server.
	public PlayerData playerData;
	//This indicates if an upgrade was bought.
	public bool wasUgradeBought;
	/// <summary>
	/// This class contains the clothes state for all the stats we have.
	/// It will be created every time when we call the method that Calculates all the belongnings.
	/// </summary>
	public class ClothesStats
	{
		//This contains all the clothes type and there's badges and rarities.
		public Dictionary<UpgradeShop.PetUpgrades,Dictionary<string,int>> fullStats;

		public ClothesStats()
		{
			fullStats = new Dictionary<UpgradeShop.PetUpgrades, Dictionary<string, int>>();
			// Every upgrade type gets an empty bucket up front so lookups by type never miss.
			foreach(UpgradeShop.PetUpgrades val in System.Enum.GetValues(typeof(UpgradeShop.PetUpgrades) ))
			{
				fullStats.Add(val,new Dictionary<string, int>());
			}
		}
		/// <summary>
		/// This method is used to init the class based on some values.
		/// </summary>
		/// <param name="items">The items of the pet.</param>
		public void InitWithItems(Dictionary<string, int> items )
		{

			foreach(KeyValuePair<string,int>  entry in items)
			{
				// Keys must be numeric strings; a non-numeric key makes int.Parse throw.
				int itemUniqeID = int.Parse(entry.Key);
				// Negative ids and items with no cards left are skipped, so only owned items
				// count.
				if(itemUniqeID < 0 || entry.Value <= 0)
				{
					continue;
				}else
				{
					SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(itemUniqeID);
					// Island items are left out of rarity and badge counts.
					if(item.type == UpgradeShop.PetUpgrades.Island)
					{
						continue;
					}
					// Each item adds one to its rarity and one to each of its badges under its own
					// clothing type.
					Utilities.addValueToDict(fullStats[item.type], item.rarity,1);
					if(item.badges != null)
					{
						foreach(SharedItemsCollection.SharedItem.Badge badge in item.badges)
						{
							Utilities.addValueToDict(fullStats[item.type],badge.name,1);
						}
					}

				}

			}
		}
		/// <summary>
		/// This method gets the numbers of items that contains that valueName
		/// </summary>
		/// <returns>The posible value counter.</returns>
		/// <param name="valueName">The value name.</param>
		public int GetPosibleValueCounter(string valueName)
		{
			int number = 0;
			//Finding all types of clothes
			foreach(UpgradeShop.PetUpgrades val in System.Enum.GetValues(typeof(UpgradeShop.PetUpgrades) ))
			{

				int count = 0;
				fullStats[val].TryGetValue(valueName,out count);
				if(count > 0)
				{
					// Counts clothing types holding the value, not items, e.g. two head items and
					// one legs item with the same badge give 2.
					number++;
				}
			}
			return number;
		}
		/// <summary>
		/// This method checks if the requierments for some BC are meat for this class
		/// </summary>
		/// <returns><c>true</c>, if the requierments are meat, <c>false</c> otherwise.</returns>
		/// <param name="req">Requierments.</param>
		public bool CheckRequierments(BeautyContestModel.Requirements req )
		{
			//we must have for every Blocker a valid constraint
			foreach(BeautyContestModel.Blocker block in req.getAllBlokers())
			{
				// Every blocker must be met; one short blocker fails the whole check, and no
				// blockers pass it.
				if(GetPosibleValueCounter(block.name) < block.quantity)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Gets the player identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int id{
		get{return playerData.id;}
	}
	/// <summary>
	/// Gets a value indicating whether this instance has finished the tutorial.
	/// </summary>
	public bool TutorialFinished {
		get {
			if (playerData != null)
				return playerData.tutorialFinished;
			return false;
		}
	}
	public int Spins {
		get {
			if (playerData != null) {
				return playerData.spins;
			}
			return 0;
		}
	}
	/// <summary>
	/// Gets/Sets the food.
	/// </summary>
	/// <value>The food.</value>
	public float Food{
		// Meter properties throw if playerData is null or the meter key is missing; only
		// TutorialFinished, Spins and TimedGift guard against null.
		get{return playerData.meters["food"].value;}
		set{playerData.meters["food"].value = value;}
	}
	/// <summary>
	/// Gets/Sets the play.
	/// </summary>
	/// <value>The play.</value>
	public float Play{
		get{return playerData.meters["play"].value;}
		set{playerData.meters["play"].value = value;}
	}
	/// <summary>
	/// Gets/Sets the energy.
	/// </summary>
	/// <value>The energy.</value>
	public float Energy{
		get{return playerData.meters["energy"].value;}
		set{playerData.meters["energy"].value = value;}
	}
	/// <summary>
	/// Gets/Sets the soft currency.
	/// </summary>
	/// <value>The soft currency.</value>
	public float SoftCurrency{
		get{return playerData.meters["softCurrency"].value;}
		set{playerData.meters["softCurrency"].value = value;}
	}
	/// <summary>
	/// Gets/Sets the clothes destruction.
	/// </summary>
	/// <value>The clothes destruction.</value>
	public float ClothesDestruction{
		get{return playerData.meters["clothesDestruction"].value;}
		set{playerData.meters["clothesDestruction"].value = value;}
	}
	/// <summary>
	/// Gets/Sets the food update.
	/// </summary>
	/// <value>The food update.</value>
	public float FoodUpdate{
		get{return playerData.meters["food"].nextUpdate;}
		set{playerData.meters["food"].nextUpdate = value;}
	}
	/// <summary>
	/// Gets/Sets the play update.
	/// </summary>
	/// <value>The play update.</value>
	public float PlayUpdate{
		get{return playerData.meters["play"].nextUpdate;}
		set{playerData.meters["play"].nextUpdate = value;}
	}
	/// <summary>
	/// Gets/Sets the energy update.
	/// </summary>
	/// <value>The energy update.</value>
	public float EnergyUpdate{
		get{return playerData.meters["energy"].nextUpdate;}
		set{playerData.meters["energy"].nextUpdate = value;}
	}
	/// <summary>
	/// Gets/Sets the soft currency update.
	/// </summary>
	/// <value>The soft currency update.</value>
	public float SoftCurrencyUpdate{
		get{return playerData.meters["softCurrency"].nextUpdate;}
		set{playerData.meters["softCurrency"].nextUpdate = value;}
	}
	/// <summary>
	/// Gets/Sets the clothes destruction update.
	/// </summary>
	/// <value>The clothes destruction update.</value>
	public float ClothesDestructionUpdate{
		get{return playerData.meters["clothesDestruction"].nextUpdate;}
		set{playerData.meters["clothesDestruction"].nextUpdate = value;}
	}
	/// <summary>
	/// Function to check if the pet is the one that is wearing
	/// </summary>
	/// <returns><c>true</c>, if current pet was ised, <c>false</c> otherwise.</returns>
	/// <param name="pet">Pet identifier.</param>
	public bool isCurrentPet(string pet)
	{
		return pet==playerData.pet;
	}
	/// <summary>
	/// Gets the pet.
	/// </summary>
	/// <value>The pet.</value>
	public string Pet{
		get{return playerData.pet;}
	}
	/// <summary>
	/// Gets the current clothes.
	/// </summary>
	/// <value>The current clothes.</value>
	public ClothesModel CurrentClothes{
		// Throws if the current pet has no clothes entry.
		get{return playerData.clothes[playerData.pet];}
	}
	/// <summary>
	/// Gets the upgrade path.
	/// </summary>
	/// <returns>The upgrade path.</returns>
	/// <param name="upgradePath">Upgrade path.</param>
	public int GetUpgradePath(UpgradeShop.PetUpgrades upgradePath)
	{
		switch(upgradePath)
		{
		case UpgradeShop.PetUpgrades.Head:
			
			return playerData.upgrades.headLevel;
			
		case UpgradeShop.PetUpgrades.Body:
			
			return playerData.upgrades.bodyLevel;
			
		case UpgradeShop.PetUpgrades.Legs:
			
			return playerData.upgrades.legsLevel;
			
		case UpgradeShop.PetUpgrades.Thingy:
			
			return playerData.upgrades.thingyLevel;
		case UpgradeShop.PetUpgrades.Island:
			return playerData.upgrades.islandLevel;
			
		}
		
		// Types without an upgrade level, such as Skin, return 0; SetUpgradePath ignores them.
		return 0;
	}
	/// <summary>
	/// Gets  set the upgrade path.
	/// </summary>
	/// <returns>The upgrade.</returns>
	/// <param name="upgradePath">Upgrade path.</param>
	/// <param name="value">Value.</param>
	public void SetUpgradePath(UpgradeShop.PetUpgrades upgradePath, int value)
	{
		switch(upgradePath)
		{
			
		case UpgradeShop.PetUpgrades.Head:
			
			playerData.upgrades.headLevel=value;
			
			break;
			
		case UpgradeShop.PetUpgrades.Body:
			
			playerData.upgrades.bodyLevel=value;
			
			break;
			
		case UpgradeShop.PetUpgrades.Legs:
			
			playerData.upgrades.legsLevel=value;
			
			break;
			
		case UpgradeShop.PetUpgrades.Thingy:
			
			playerData.upgrades.thingyLevel=value;
			
			break;
		case UpgradeShop.PetUpgrades.Island:
			playerData.upgrades.islandLevel = value;
			break;
		}
	}
	/// <summary>
	/// Determines if the player is currently wearing the specific item
	/// </summary>
	/// <returns><c>true</c> if this instance is wearing this item the specified pet uniqueID; otherwise, <c>false</c>.</returns>
	/// <param name="pet">Pet.</param>
	/// <param name="uniqueID">Unique I.</param>
	public  bool isWearingThisItem(string pet, int uniqueID)
	{
		return System.Array.IndexOf(playerData.clothesToArray(pet), uniqueID) != -1;
	}
	/// <summary>
	/// Gets the numbers of avaible shared items.
	/// </summary>
	/// <returns>The numbers of avaible shared items.</returns>
	public PlayerData.ItemQuanity getNumberOfAvaibleSharedItems(int uniqueID)
	{
		return playerData.getNumberOfAvaibleSharedItems(uniqueID);
		
	}
	/// <summary>
	/// This method is used to check if the item can be levelUp
	/// </summary>
	/// <returns><c>true</c>, if the item can be levelUp<c>false</c> otherwise.</returns>
	/// <param name="uniqe ID">Unique Id of the item</param>
	public bool canItemBeLevelUp(int uniqueId)
	{
		int cardsNumber =getNumberOfAvaibleSharedItems(uniqueId).ownedCards;
		
		// No owned cards means no level-up, even when zero cards would be needed.
		if(cardsNumber == 0)
		{
			return false;
		}
		string rarity = SharedItemsCollection.Instance.getitemRarity(uniqueId);
		int currentLevel = @_.player.getLevelOfItem(uniqueId);
		//we need to get the number of cards that we need to upgrade this card to new level
		int cardsNeeded =@_.gameModel.itemlevel.getCardsNeeded(rarity,currentLevel+1);
		
		// A negative card requirement is taken as no further level, so the item cannot be
		// levelled.
		if(cardsNeeded < 0)
		{
			return false;
		}
		
		//Check if we have enought cards to upgrade 
		return cardsNumber >= cardsNeeded;
	}
	/// <summary>
	/// Gets the clothes stats.
	/// This method will be called every time we change any cloth.
	/// It returns all the info we need for the player that contains rarity and badges
	/// </summary>
	/// <returns>The clothes stats.</returns>
	/// <param name="pet">Pet.</param>
	public Dictionary<string, int> getClothesStats(string pet)
	{
		return playerData.getClothesStats(pet);
	}
	/// <summary>
	/// Checks if the BC requirements for whole collection are meat.
	/// </summary>
	/// <returns><c>true</c>, if BC req for whole collection are meat, <c>false</c> otherwise.</returns>
	/// <param name="req">Req.</param>
	public bool CheckBCReqForWholeCollection(BeautyContestModel.Requirements req)
	{
		ClothesStats stats = new ClothesStats();
		stats.InitWithItems(playerData.sharedItems);

		return stats.CheckRequierments(req);
	}
	
	/// <summary>
	/// Gets the whole collection stats.
	/// </summary>
	/// <returns>The whole collection stats.</returns>
	public Dictionary<string, int> getWholeCollectionStats()
	{
		// Same counting as ClothesStats but merged across all clothing types into one map.
		Dictionary<string,int> stats = new Dictionary<string, int>();
		
		
		//Caclculating the items
		foreach(KeyValuePair<string,int>  entry in playerData.sharedItems)
		{
			int itemUniqeID = int.Parse(entry.Key);
			if(itemUniqeID < 0|| entry.Value <=0 )
			{
				continue;
			}else
			{
				SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(itemUniqeID);
				if(item.type == UpgradeShop.PetUpgrades.Island)
				{
					continue;
				}
				Utilities.addValueToDict(stats, item.rarity,1);
				if(item.badges != null)
				{
					foreach(SharedItemsCollection.SharedItem.Badge badge in item.badges)
					{
						Utilities.addValueToDict(stats,badge.name,1);
					}
				}
				
			}
		}
		return stats;
	}
	/// <summary>
	/// Determines whether the item is new.
	/// </summary>
	/// <returns><c>true</c> if this instance is new item; otherwise, <c>false</c>.</returns>
	/// <param name="id">Identifier.</param>
	public bool isItemNew(int id)
	{
		return playerData.newSharedItems.Contains(id.ToString());
	}

	public bool areThereNewSkinsForPet(string pet)
	{
		if (string.IsNullOrEmpty(pet)) return false;
		// Only skins the player owns are checked, and only those the given pet can wear.
		SharedItemsCollection.SharedItem[] allPetskins = SharedItemsCollection.Instance.getAllItemsByCategoryThatPLayerHave(UpgradeShop.PetUpgrades.Skin,@_.player.playerData);
		foreach(SharedItemsCollection.SharedItem skin in allPetskins)
		{
			if(skin.CheckPetRequired(pet))
			{
				if(playerData.newSharedItems.Contains(skin.uniqueID.ToString()))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Removes the item from the new items.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public  void removeFromNewItems(int id)
	{
		playerData.newSharedItems.Remove(id.ToString());
	}
	/// <summary>
	/// Determines whether the item can be washed
	/// </summary>
	/// <returns><c>true</c> if this item can be washed; otherwise, <c>false</c>.</returns>
	/// <param name="uniqueId">Unique identifier.</param>
	public bool canItemBeWashed(int uniqueId)
	{
		int state = 1;
		// An item with no stored state counts as state 1, which cannot be washed.
		state = playerData.cleannessItemState.TryGetValue(uniqueId.ToString(),out state) ? state : 1;
		return state==1 ? false : true;

	}

	public int getItemTimestamp(int uniqueId)
	{
		// Returns -1 when the item has no timestamp.
		int timestamp = -1;
		if(playerData.sharedItemsTimestamps.TryGetValue(uniqueId.ToString(),out timestamp))
		{
			return timestamp;
		}
		return -1;
	}

	/// <summary>
	/// Gets the level of item.
	/// </summary>
	/// <returns>The level of item.</returns>
	/// <param name="uniqueID">Unique ID.</param>
	public  int getLevelOfItem(int uniqueID)
	{
		return playerData.getLevelOfItem(uniqueID);
	}
	/// <summary>
	/// Determines whether the current pet is max upgraded.
	/// </summary>
	/// <returns><c>true</c> if the current pet is max upgraded; otherwise, <c>false</c>.</returns>
	public bool isCurrentPetMaxedOut()
	{
		return playerData.upgrades.isMaxed;
	}

	/// <summary>
	/// Determines whether the next pet can be unlocked.
	/// </summary>
	/// <returns><c>true</c> if the next pet can be unlocked; otherwise, <c>false</c>.</returns>
	public bool canUnlockNextPet()
	{
		// Needs the current pet maxed out and a next pet defined in content.
		return @_.player.isCurrentPetMaxedOut() && !string.IsNullOrEmpty(@_.gameModel.content.getNextPetID(@_.player.Pet));
	}
	/// <summary>
	/// Determines wether it is possible to unlock the second pet
	/// </summary>
	/// <returns><c>true</c> if this instance is second pet unlockable; otherwise, <c>false</c>.</returns>
	public bool isSecondPetUnlockable()
	{
		Dictionary<string, PlayerData.PetChooserData> pets = playerData.getAllPetsEver ();
		int maxedOut = 0;
		foreach(KeyValuePair<string,PlayerData.PetChooserData> entry in pets)
		{
			if(entry.Value.isMaxed)
			{
				maxedOut+=1;
			}
		}
		// True only when exactly one pet is owned and it is maxed out.
		return (pets.Values.Count==1 && maxedOut==1);
	}
	/// <summary>
	/// Determines whether this instance is pet unlocked the specified pet.
	/// </summary>
	/// <returns><c>true</c> if this instance is pet unlocked the specified pet; otherwise, <c>false</c>.</returns>
	/// <param name="pet">Pet.</param>
	public bool isThisPetUnlocked(string pet)
	{
		return playerData.getAllPetsEver ().ContainsKey (pet);
	}
	/// <summary>
	/// Gets the bought items count.
	/// </summary>
	/// <returns>The bought items count.</returns>
	public int GetBoughtItemsCount()
	{
		// Each owned pet counts as 25 bought items, plus the sum of the current upgrade levels.
		return playerData.ownedPets * 25 + playerData.upgrades.GetSum();
	}

	/// <summary>
	/// Determines whether is game rated.
	/// </summary>
	/// <returns><c>true</c> if this instance is game rated; otherwise, <c>false</c>.</returns>
	public bool IsGameRated()
	{
		return PlayerPrefs.GetInt("GameRated", 0) > 0;
	}
	/// <summary>
	/// Sets the is game rated.
	/// </summary>
	public void SetGameRated()
	{
		PlayerPrefs.SetInt("GameRated", 1);
	}

	/// <summary>
	/// This method is used by the new commercial system
	/// indicating if there is a reward waiting for player
	/// If there is back-end will provide the reward info
	/// </summary>
	/// <value><c>true</c> if has some Reward ; otherwise, <c>false</c>.</value>
	public PlayerData.TimedGift TimedGift
	{
		get
		{
			if (playerData != null)
				return playerData.timedGift;
			return  null;
		}
	}

	public int Level{
		// Level starts at 1 with no owned pets and goes up one per owned pet.
		get{ return playerData.ownedPets +1 ;}
	}
}
