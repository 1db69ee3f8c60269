/*
 * Sums glamour for body, head, legs, gadget and island: each owned item adds the glamour of its
 * level for this pet, or of its default-pet level, halved when the item is tied to this pet.
 */
using System.Collections.Generic;

public partial class ClothesModel
{

  public int CalculateGlamourValue(PlayerLevelModel player, string petName)
  {
    var shared = SharedItemsCollection.Instance;
    int total = 0;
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
      total += glamour;
    }

    // These bonuses are applied once, on the total.
    if (this.body == this.legs) total += (int)(total * 0.25f);
    // Example: equal body, legs and head with a sum of 100 give 125, then 250.
    if (this.body == this.legs && this.legs == this.head) total *= 2;

    return total;
  }

}
