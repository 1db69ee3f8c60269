/*
 * Holds the item id worn in each of six pet slots, where 0 means empty. Its methods read and write
 * those slots by field, index or upgrade enum. CalculateGlamourValue sums a per-item bonus from
 * the item's rarity and level for five of the slots. getClothesStats counts the rarities and
 * badges of the four wearable slots into a dictionary keyed by name, which is the form beauty
 * contest requirements are checked against. Clone copies all six slots into a new instance.
 */
using System;
using System.Collections.Generic;

public partial class ClothesModel
{
	public int head;
	public int body;
	public int legs;
	public int thingy;
	public int island;
	public int skin;
	
	public ClothesModel ()
	{
		this.head = 0;
		this.body = 0;
		this.legs = 0;
		this.thingy = 0;
		this.island = 0;
		this.skin = 0;
	}

	/// <summary>
	/// Sets all six slots to the same value.
	/// </summary>
	public ClothesModel (int value)
	{
		this.head = value;
		this.body = value;
		this.legs = value;
		this.thingy = value;
		this.island = value;
		this.skin = value;
	}

	public ClothesModel (int headValue, int bodyValue, int legsValue, int thingyValue, int islandValue, int skinValue)
	{
		this.head = headValue;
		this.body = bodyValue;
		this.legs = legsValue;
		this.thingy = thingyValue;
		this.island = islandValue;
		this.skin = skinValue;
	}

	/// <summary>
	/// Only head, body, legs, thingy and skin add to the score; island never does. A slot adds
	/// nothing when it is 0 or when the player reports its item as washable. Otherwise it adds the
	/// bonus for that item's rarity and the player's level of it. The calls read _.player, not the
	/// player argument.
	/// </summary>
	public int CalculateGlamourValue(Player player, String pet){
		int score = 0;
		score += !_.player.canItemBeWashed (this.head) && this.head != 0 ? _.gameModel.itemlevel.getGPBonus (SharedItemsCollection.Instance.getitemRarity (this.head), _.player.getLevelOfItem (this.head)) : 0;
		score += !_.player.canItemBeWashed (this.body) && this.body != 0 ? _.gameModel.itemlevel.getGPBonus (SharedItemsCollection.Instance.getitemRarity (this.body), _.player.getLevelOfItem (this.body)) : 0;
		score += !_.player.canItemBeWashed (this.legs) && this.legs != 0 ? _.gameModel.itemlevel.getGPBonus (SharedItemsCollection.Instance.getitemRarity (this.legs), _.player.getLevelOfItem (this.legs)) : 0;
		score += !_.player.canItemBeWashed (this.thingy) && this.thingy != 0 ? _.gameModel.itemlevel.getGPBonus (SharedItemsCollection.Instance.getitemRarity (this.thingy), _.player.getLevelOfItem (this.thingy)) : 0;

		// An empty skin is replaced by the pet's basic skin id. The change is written into this
		// model, so it persists after the call.
		if (this.skin == 0) {
			this.skin = _.gameModel.content.getAnimal (pet).basic_skin_id;
		}

		score += !_.player.canItemBeWashed (this.skin) && this.skin != 0 ? _.gameModel.itemlevel.getGPBonus (SharedItemsCollection.Instance.getitemRarity (this.skin), _.player.getLevelOfItem (this.skin)) : 0;

		return score;
	}

	/// <summary>
	/// Island and skin are left out, so they never count toward contest rarity or badge totals.
	/// </summary>
	public int[] getClothesForBC () 
	{
		return new int[] {
			this.head,
			this.body,
			this.legs,
			this.thingy
		};
	}


	//clothes stats Pair < rarity|badge, count > 
	public Dictionary<string,int> getClothesStats ()
	{ 
		Dictionary<string,int> currClothesStats = new Dictionary<string, int> ();

		// Ids the shared collection does not resolve are skipped and add nothing to the counts.
		int[] currClothes = this.getClothesForBC ();

		foreach (int item in currClothes) {
			
			SharedItemsCollection.SharedItem sharedItem = SharedItemsCollection.Instance.getItemByUniqueID (item);
			if (sharedItem == null) {
				continue;
			}
			int count = 0;
			// Rarity and badge names share one key space. Two rare items give {"rare": 2}, plus
			// one entry per badge occurrence.
			currClothesStats.TryGetValue (sharedItem.rarity, out count);
			currClothesStats [sharedItem.rarity] = count + 1;


			if (sharedItem.badges != null) {
				foreach (SharedItemsCollection.SharedItem.Badge badge in sharedItem.badges) {
					int countBadge = 0;
					currClothesStats.TryGetValue (badge.name, out countBadge);
					currClothesStats [badge.name] = countBadge + 1;
				}
			}	

		}

		return currClothesStats;
	}
	
	public ClothesModel Clone ()
	{
		return new ClothesModel (this.head, this.body, this.legs, this.thingy, this.island, this.skin);
	}

	public override String ToString ()
	{
		return "head: " + this.head + " body: " + this.body + " legs: " + this.legs + " thingy: " + this.thingy + " island: " + this.island + " skin: " + this.skin; 
	}

	/// <summary>
	/// The index order is head, body, legs, thingy, island, skin for 0 to 5. Any other index falls
	/// back to head.
	/// </summary>
	public int IndexToValue (int index)
	{
		switch (index) {
		case 0:
			return this.head;
		case 1:
			return this.body;
		case 2:
			return this.legs;
		case 3:
			return this.thingy;
		case 4:
			return this.island;
		case 5:
			return this.skin;
		default:
			return this.head;
		}
	}

	/// <summary>
	/// Returns -1 for an enum value with no slot.
	/// </summary>
	public int GetValue (UpgradeShop.PetUpgrades whatValue)
	{
		switch (whatValue) {
		case UpgradeShop.PetUpgrades.Head:
			return this.head;
		case UpgradeShop.PetUpgrades.Body:
			return this.body;
		case UpgradeShop.PetUpgrades.Legs:
			return this.legs;
		case UpgradeShop.PetUpgrades.Thingy:
			return this.thingy;
		case UpgradeShop.PetUpgrades.Island:
			return this.island;
		case UpgradeShop.PetUpgrades.Skin:
			return this.skin;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Unmatched enum values leave the model unchanged.
	/// </summary>
	public void SetValue (UpgradeShop.PetUpgrades whatValue, int value)
	{
		switch (whatValue) {
		case UpgradeShop.PetUpgrades.Head:
			this.head = value;
			break;
		case UpgradeShop.PetUpgrades.Body:
			this.body = value;
			break;
		case UpgradeShop.PetUpgrades.Legs:
			this.legs = value;
			break;
		case UpgradeShop.PetUpgrades.Thingy:
			this.thingy = value;
			break;
		case UpgradeShop.PetUpgrades.Island:
			this.island = value;
			break;
		case UpgradeShop.PetUpgrades.Skin:
			this.skin = value;
			break;
		}
	}

	public bool CheckIfAnyIsThatValue (int value)
	{
		return this.head == value || this.body == value || this.legs == value || this.thingy == value || this.island == value || this.skin == value;	
	}
}
