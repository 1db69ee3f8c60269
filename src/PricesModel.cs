/*
 * Looks up price and reward tables loaded as lists, choosing rows by a count of owned pets matched
 * against animal_order. Each lookup walks its list in order and returns the first match.
 */
using System.Collections.Generic;
using UnityEngine;

public class PricesModel {

    public List<WheelPrice> wheel_price;
    public List<Reward> rewards;
    public List<PetOrder> pet_order;

    /// <summary>
    /// Returns null when no entry has this animal_order.
    /// </summary>
    public WheelPrice getWheelPrice(int pets)
    {
        foreach (WheelPrice wheelPrice in wheel_price)
        {
            if (wheelPrice.animal_order == pets)
            {
                return wheelPrice;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when no entry has this animal_order.
    /// </summary>
    public int getBcReward(int pets)
    {
        foreach (Reward reward in rewards)
        {
            if (reward.animal_order == pets)
            {
                return reward.bc;
            }
        }
        return 0;
    }

    /// <summary>
    /// Finds the row for ownedPets, then the entry for level, then the column for the upgrade path.
    /// Returns 0 when the row or the level is missing, or when the path is none of the five. If
    /// several rows share ownedPets, a later row is searched when no earlier one returned.
    /// </summary>
    public int getPriceOfUpgrade(int ownedPets, UpgradeShop.PetUpgrades pathOfUpgrade, int level){

		foreach (PetOrder petOrder in pet_order) {
			if(petOrder.animal_order == ownedPets){
				
				foreach(Level levelPrices in petOrder.pet_level){
					if(levelPrices.item_level == level){
						if(pathOfUpgrade == UpgradeShop.PetUpgrades.Body){
							return levelPrices.body;
						}
						
						if(pathOfUpgrade == UpgradeShop.PetUpgrades.Head){
							return levelPrices.head;
						}
						if(pathOfUpgrade == UpgradeShop.PetUpgrades.Island){
							return levelPrices.island;
						}
						
						if(pathOfUpgrade == UpgradeShop.PetUpgrades.Legs){
							return levelPrices.legs;
						}
						
						if(pathOfUpgrade == UpgradeShop.PetUpgrades.Thingy){
							return levelPrices.thingy;
						}
					}
				}
			}
		}
		return 0;

	}

    public class WheelPrice
    {
        public int animal_order;
        public int wheel_sc_small;
        public int wheel_sc_medium;
        public int wheel_sc_big;
        public int wheel_sc_large;
    }

    public class Reward
    {
        public int animal_order;
        public int party;
        public int bc;
    }

	public class Level{
		public int item_level;
		public int head;
		public int body;
		public int legs;
		public int thingy;
		public int island;
	}



	public class PetOrder{
		public int animal_order;
		public List<Level> pet_level;
	}
}
