/*
 * A lazily created singleton that works out upgrade prices and affordability from the global game
 * model and the player. When the model has no price table, every cost is 1000000, so affordability
 * then depends on the player holding that much soft currency.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UpgradeShopValues {

	// Singleton pattern
	private UpgradeShopValues(){}
	private static UpgradeShopValues _instance = null;
	public static UpgradeShopValues Instance {
		get {
			if(_instance == null){
				_instance = new UpgradeShopValues();
			}			
			return _instance;
		}
	}

	public int getCostOfItem(UpgradeShop.PetUpgrades petUpgrade, int upgradeLevel)
	{
		if(@_.gameModel.prices != null)
		{
			return @_.gameModel.prices.getPriceOfUpgrade(@_.player.Level, petUpgrade, upgradeLevel);
		}
		else
		{
			return 1000000;
		}
	}
	/// <summary>
	/// Each upgrade except None adds 0 or 1, so the result is the count of upgrades the player can
	/// buy next.
	/// </summary>
	public int getNumberOfItemsAvaibleToBuy()
	{
		int sum = 0;
		foreach(UpgradeShop.PetUpgrades petUpgrade in Enum.GetValues(typeof (UpgradeShop.PetUpgrades)))
		{
			if(petUpgrade != UpgradeShop.PetUpgrades.None)
			{
				sum += checkPartAvaibleToBuy(petUpgrade);
			}
		}
		
		return sum;
	}
	/// <summary>
	/// Returns the category of the first upgrade in enum order that is buyable, skipping None and
	/// Skin. It falls back to Heads when none is.
	/// </summary>
	public Closet.ClosetCategories getCategoryWithPossibleUpgrade()//ignorujemy skórkę
	{
		
		foreach(UpgradeShop.PetUpgrades petUpgrade in Enum.GetValues(typeof (UpgradeShop.PetUpgrades)))
		{
			if(petUpgrade != UpgradeShop.PetUpgrades.None && petUpgrade != UpgradeShop.PetUpgrades.Skin && checkPartAvaibleToBuy(petUpgrade) == 1)
			{
				return Closet.upgradeToCategory(petUpgrade);
			}
		}
		//if no category avaible to upgrade
		return Closet.ClosetCategories.Heads;
	}
	
	private int checkPartAvaibleToBuy(UpgradeShop.PetUpgrades petUpgrade)
	{
		int actualUpgradeLevel = @_.player.GetUpgradePath(petUpgrade);
		// A path at level 5 counts as not buyable without any price lookup. Otherwise the check is
		// against the next level, e.g. level 2 is priced at level 3.
		if(actualUpgradeLevel == 5) return 0;
		if (@_.player.SoftCurrency >= getCostOfItem(petUpgrade, actualUpgradeLevel +1))
		{
			return 1;
		}
		return 0;
	}


	public List<UpgradePriceItem> getUpgradesToDestroy(string animalId)
	{
		List<UpgradePriceItem> list = createListOfAllUpgrades(animalId);
		// Unlike the counting methods, this loop does not skip None. Every entry of a path at
		// level 5 is removed, and the rest are sorted by price, highest first.
		foreach(UpgradeShop.PetUpgrades upgrade in Enum.GetValues(UpgradeShop.PetUpgrades.Body.GetType()) ){
			if(@_.player.GetUpgradePath(upgrade) == 5)
			{
				list.RemoveAll(x => x.petUpgrade == upgrade);
			}
		}


		list.Sort((UpgradePriceItem x, UpgradePriceItem y) => y.price.CompareTo(x.price));
		return list;
	}

	public class UpgradePriceItem
	{
		public UpgradePriceItem(int price, string nameOfPet, UpgradeShop.PetUpgrades petUpgrade, int upgradeLevel)
		{
			this.price = price;
			this.nameOfPet = nameOfPet;
			this.petUpgrade = petUpgrade;
			this.upgradeLevel = upgradeLevel;
		}

		public int price{ get; private set;}
		public string nameOfPet{ get; private set;}
		public UpgradeShop.PetUpgrades petUpgrade{ get; private set;}
		public int upgradeLevel{ get; private set;}

		public override string ToString ()
		{
			return string.Format ("[UpgradePriceItem: price={0}, nameOfPet={1}, petUpgrade={2}, upgradeLevel={3}]", price, nameOfPet, petUpgrade, upgradeLevel);
		}

	}

	public List<UpgradePriceItem> createListOfAllUpgrades(string animalId)
	{
		List<UpgradePriceItem> list = new List<UpgradePriceItem>();

		foreach(UpgradeShop.PetUpgrades upgrade in Enum.GetValues(UpgradeShop.PetUpgrades.Body.GetType()) ){

			// Adds four entries per enum value, levels 0 to 3, None included, each priced for the
			// current player level.
			for(int i = 0; i < 4; ++i)
			{
				int cost = getCostOfItem(upgrade, i);
				UpgradePriceItem item = new UpgradePriceItem(cost, animalId, upgrade, i);
				list.Add(item);
			}
		}

		return list;
	}

}
