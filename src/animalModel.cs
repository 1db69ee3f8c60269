/*
 * Describes one pet and its upgrade prices. getUpgradeCostByLvlAndType reads level 5 from
 * price_lvl_5 and other levels from the animals_upgrades entry whose parsed type and lvl both
 * match.
 */
using System.Collections.Generic;
using UnityEngine;


public class animalModel
{
    public string animal_id;
    public int animal_order;
    public string asset_bundle;
    public int starting_value_food;
    public int starting_value_fun;
    public int deplenish_value_sc_sad;
    public int destroy_item_time_sad;
    public int max_sc;
    public int basic_skin_id;
    public price_lvl_5Model price_lvl_5;
    public List<animal_upgradeModel> animals_upgrades;

    public int getUpgradeCostByLvlAndType(UpgradeShop.PetUpgrades pathOfUpgrade, int level)
    {
		
		// Level 5 skips the list and reads the fixed per-path prices.
		if (level == 5) {
			return price_lvl_5.getByType(pathOfUpgrade);
		}
		animal_upgradeModel upgrade = animals_upgrades.Find(x => x.getType() == pathOfUpgrade && x.lvl == level); 
      
        // With no matching entry the cost is 500 * 4^level, so level 2 gives 8000.
        if (upgrade == null)
        {
            return 500 * (int)Mathf.Pow(4f, level);
        }

        return upgrade.price_sc;
    }
}

public class price_lvl_5Model{
	public int head;
	public int body;
	public int legs;
	public int thingy;
	public int island;

	public int getByType(UpgradeShop.PetUpgrades pathOfUpgrade){
		switch (pathOfUpgrade) {
		case UpgradeShop.PetUpgrades.Head:
			return head;
			
		case UpgradeShop.PetUpgrades.Body:
			return body;
			
		case UpgradeShop.PetUpgrades.Legs:
			return legs;
			
		case UpgradeShop.PetUpgrades.Thingy:
			return thingy;
			
		case UpgradeShop.PetUpgrades.Island:
			return island;
			
		default:
			// A path outside the five listed returns 666.
			return 666;
		}
	}
}

public class animal_upgradeModel
{
    public string upgrade_id;
    public int lvl;
    public string asset_bundle;
    public int price_sc;
    public string upgrade_type;

    public UpgradeShop.PetUpgrades getType()
    {
        // Parses upgrade_type through fromString, called on a default PetUpgrades value.
        return new UpgradeShop.PetUpgrades().fromString(upgrade_type);
    }
}
