using System.Collections.Generic;

public class ClothesModel
{
  public int body { get; set; }
  public int legs { get; set; }
  public int head { get; set; }
  public int thingy { get; set; }
  public int island { get; set; }
  public int skin { get; set; }

  public ClothesModel()
  {
    head = default(int);
    body = default(int);
    legs = default(int);
    thingy = default(int);
    island = default(int);
    skin = default(int);
  }

  /// <summary>
  /// Sum of item glamour for body, head, legs, thingy and island. Empty slots and unknown items are
  /// skipped. Levels for this pet are used, falling back to the default pet's. Items tied to this
  /// pet count half. Example: 10 plus 6 gives 16.
  /// </summary>
  public int CalculateGlamourValue(PlayerLevelModel player, string petName)
  {
    var shared = SharedItemsCollection.Instance;
    int g = 0;
    int[] relevant = new int[] { this.body, this.head, this.legs, this.thingy, this.island };
    for (var i = 0; i < relevant.Length; i++)
    {
      var itemID = relevant[i];
      var item = player.getSharedItem(itemID);
      if (item == null) continue;
      var kind = shared.getitemKind(itemID);
      ItemLeveling level =
        player.getLevelFor(itemID, kind, petName);
      if (level == null) level =
        player.getLevelFor(itemID, kind, SharedItemsCollection.defaultPetName);
      var glamour = level.glamour;
      var topItem = shared.getItemByUniqueID(itemID);
      if (topItem != null && topItem.petRequired == petName) glamour /= 2;
      g += glamour;

      // These bonuses are applied inside the loop, so they compound on every later slot rather
      // than once on the total.
      if (this.body == this.legs) g += (int)(g * 0.25f);
      if (this.body == this.legs && this.legs == this.head) g *= 2;
    }

    return g;
  }

  /// <summary>
  /// Adds badge strengths by badge name over equipped items, skipping island items and missing
  /// items. The "total" key holds the sum of all strengths.
  /// </summary>
  public Dictionary<string, int> getClothesStats()
  {
    SharedItemsCollection collection = SharedItemsCollection.Instance;
    Dictionary<string, int> stats = new Dictionary<string, int>();
    var relevantParts = new Dictionary<string, SharedItemsCollection.SharedItem>
    {
      { "head", collection.getItemByUniqueID(head) },
      { "body", collection.getItemByUniqueID(body) },
      { "shoes", collection.getItemByUniqueID(legs) },
      { "thingy", collection.getItemByUniqueID(thingy) },
      { "island", collection.getItemByUniqueID(island) }
    };
    float toReturn = 0;
    foreach (var key in new List<string>(relevantParts.Keys)) {
         if (relevantParts[key] == null) relevantParts.Remove(key);
       }
    foreach (var kvp in relevantParts)
    {
      if(kvp.Value.category == UpgradeShop.PetUpgrades.Island. ToString()) continue;
      var badges = kvp.Value.badges;
      if (badges == null) continue;
      foreach (var badge in badges)
      {
        if (!stats.ContainsKey(badge.name)) stats[badge.name] = 0;
        stats[badge.name] += badge.strength;
        toReturn += +badge.strength;
      }
    }

    stats["total"] = (int)toReturn;
    return stats;
  }

  public int GetValue(UpgradeShop.PetUpgrades  upgrade)
  {
    switch (upgrade)
    {
      case UpgradeShop.PetUpgrades.Head:
        return this.head;
      case UpgradeShop.PetUpgrades.Body:
        return this.body;
      case UpgradeShop.PetUpgrades.Legs:
        return this.legs;
      case UpgradeShop.PetUpgrades.Thingy:
        return this.thingy;
      case UpgradeShop.PetUpgrades.Skin:
        return this.skin;
    }
    // Island, None and any other value all return island.
    return this.island;
  }
}
