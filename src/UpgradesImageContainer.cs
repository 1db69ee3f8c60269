/*
 * Resolves textures for pet upgrade and shared item icons. GetItem picks from arrays assigned on
 * the component using a 1-based level. The static methods build lowercase names and try the asset
 * bundle first, then Resources under fixed folders. Shared item icons fall back to one fixed icon
 * when nothing is found.
 */
using UnityEngine;
using System;

public class UpgradesImageContainer : MonoBehaviour
{
    public Texture[] headItems;
    public Texture[] bodyItems;
    public Texture[] legsItems;
    public Texture[] thingyItems;
    public Texture[] islandItems;
    private static string pathToShopIcons = "UI/Common/Materials/ShopIcons/";
    private static string bundleForShopIcons = "shopicons";

    private static string pathToShareIcons = "UI/Common/Materials/SharedIcons/";
    private static string bundleForShareIcons = "shareclothesicons";
    
    public Texture GetItem(string pet, UpgradeShop.PetUpgrades upgradePath, int level)
    {
        // Level is 1-based, so level 3 reads index 2. A level past the end of the array yields
        // null, and Skin or None yields null.
        int idx = level - 1;
        switch (upgradePath)
        {
            case UpgradeShop.PetUpgrades.Head:
                return checkAndGet(headItems, idx);
            case UpgradeShop.PetUpgrades.Body:
                return checkAndGet(bodyItems, idx);
            case UpgradeShop.PetUpgrades.Legs:
                return checkAndGet(legsItems, idx);
            case UpgradeShop.PetUpgrades.Thingy:
                return checkAndGet(thingyItems, idx);
            case UpgradeShop.PetUpgrades.Island:
                return checkAndGet(islandItems, idx);
            default: return null;
        }
    }

    public static Texture GetItemFromAssetBundle(string pet, UpgradeShop.PetUpgrades upgradePath, int level)
    {
        Texture texture = null;

        if (texture == null)
            texture = _.assetBundle.LoadAsset<Texture>(buildTextureName(pet, upgradePath, level), false);

        if(texture == null)
            texture = Resources.Load<Texture>(pathToShopIcons + buildTextureName(pet, upgradePath, level));

        return texture;
    }

    /// <summary>
    /// Looks the item up only to learn its category, and returns null for an unknown id.
    /// </summary>
    public static Texture GetShareItemIcon(int id)
    {
        SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(id);
        if (item == null) return null;
        return GetShareItemIcon(item.getType(), id);
    }

    public static Texture GetShareItemIcon(UpgradeShop.PetUpgrades upgradePath, int id)
    {
        SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(id);
        if (item == null) return null;
        String name = SharedItemsCollection.Instance.getItemByUniqueID(id).iconName;
        Texture texture = null;
        // With no icon name, the icon comes from the item's position in its category list. The
        // third Body item maps to "body_3_common", and an id that is not found maps to sequence 0.
        if(name == string.Empty)
        {
            int i = Array.FindIndex(SharedItemsCollection.Instance.getAllItemsByCategory(upgradePath), x=>x.uniqueID == id);
            texture = _.assetBundle.LoadAsset<Texture>(buildShareTextureName(upgradePath, i + 1), false);
            if (texture == null)
                texture = Resources.Load<Texture>(pathToShareIcons + buildShareTextureName(upgradePath, i + 1));
        }
        else
        {
            // Skin icons return directly, so they skip the fallback icon below.
            if (item.type == UpgradeShop.PetUpgrades.Skin)
                return GetSkinIcon(item);

            // The "_shop" marker is removed and the shop folder is searched, so "head_2_cat_shop"
            // becomes "head_2_cat".
            if (name.Contains("_shop"))
            {
                texture = _.assetBundle.LoadAsset<Texture>(name.Replace("_shop", string.Empty), false);
                if (texture == null)
                    texture = Resources.Load<Texture>(pathToShopIcons + name.Replace("_shop", string.Empty));
            }
            else
            {
                texture = _.assetBundle.LoadAsset<Texture>(name, false);
                if (texture == null)
                    texture = Resources.Load<Texture>(pathToShareIcons + name);
            }
        }

        // Every other path that finds nothing ends with this fixed fallback icon.
        if (texture == null)
        {
            texture = _.assetBundle.LoadAsset<Texture>("losowanie", false);
            if (texture == null)
                texture = Resources.Load<Texture>("UI/Common/Materials/SharedIcons/losowanie");
        }

        return texture;
    }

    public static Texture GetSkinIcon(SharedItemsCollection.SharedItem item)
    {
        // Skin avatars are loaded only from Resources, never from the asset bundle.
        string path = string.Format("UI/Common/Materials/pet_avatars/{0}", item.iconName);
        return Resources.Load<Texture>(path);
    }

    private static string buildShareTextureName(UpgradeShop.PetUpgrades upgradePath, int seq)
    {
        // ToLower applies to the whole string, including the enum name.
        return String.Format("{0}_{1}_{2}", upgradePath.ToString(), seq, "common").ToLower();
    }

    private static string buildTextureName(string pet, UpgradeShop.PetUpgrades upgradePath, int level)
    {
        return String.Format("{0}_{1}_{2}", upgradePath.ToString(), level, pet).ToLower();
    }

    private Texture checkAndGet(Texture[] array, int index)
    {
        // Only the upper bound is checked.
        if (index >= array.Length)
            return null;
        return array[index];
    }
}
