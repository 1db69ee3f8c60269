/*
 * Identifies a clothing entry by upgrade name i and level l, and matches both against a given
 * pair.
 */
using System;

public class MiniClothesModel
{
	public string i;
	public int l;
	public int p;

	public MiniClothesModel ()
	{
	}

	public bool isThisIt(int level, UpgradeShop.PetUpgrades upgrade){
		return this.l == level && upgrade == PetUpgradesExtensions.fromString(upgrade, this.i);
	}

	override public String ToString ()
	{
		return String.Format ("i {0},l {1},p {2}",this.i,this.l,this.p);
	}
}
