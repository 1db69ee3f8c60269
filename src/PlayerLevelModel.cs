/// <summary>
/// A player's shared items and their levels, as the glamour sum reads them.
/// </summary>
public class PlayerLevelModel
{
	public PlayerData playerData;

	/// <summary>
	/// The item when the player owns it, else null.
	/// </summary>
	public object getSharedItem(int uniqueID)
	{
		return playerData.sharedItems != null && playerData.sharedItems.ContainsKey(uniqueID.ToString()) ? SharedItemsCollection.Instance.getItemByUniqueID(uniqueID) : null;
	}

	/// <summary>
	/// Levels are kept per item, so every pet reads the same level.
	/// </summary>
	public ItemLeveling getLevelFor(int uniqueID, UpgradeShop.PetUpgrades kind, string pet)
	{
		string rarity = SharedItemsCollection.Instance.getitemRarity(uniqueID);
		return new ItemLeveling { glamour = _.gameModel.itemlevel.getGPBonus(rarity, playerData.getLevelOfItem(uniqueID)) };
	}
}
