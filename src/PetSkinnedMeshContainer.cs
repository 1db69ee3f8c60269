/*
 * Holds a pet's three clothing slots, each a SkinnedMeshCopier, together with their skinned mesh
 * renderers. Both lists are indexed by slot position. The part-based methods turn a PetUpgrades
 * value into one of the per-slot setters or getters. The renderer getters first rebuild the
 * renderer list from the copiers' GameObjects when it has fewer entries than the copier list. The
 * slot getters and setters index positions 0 to 2 directly, so they throw when a list is shorter
 * than that.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetSkinnedMeshContainer : MonoBehaviour
{
    //0 :head, 1 : body, 2: legs
    public List<SkinnedMeshCopier> clothesCopiers;
    public List<SkinnedMeshRenderer> meshRenders;

    /// <summary>
    /// Refreshes the copiers in list order; an empty list does nothing.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < clothesCopiers.Count; i++)
            clothesCopiers[i].Refresh();
    }

    public void SetHeadClothes(GameObject[] clothesToSet)
    {
        clothesCopiers[0].SetClothes(clothesToSet);
    }

    public void SetBodyClothes(GameObject[] clothesToSet)
    {
        clothesCopiers[1].SetClothes(clothesToSet);
    }

    public void SetLegsClothes(GameObject[] clothesToSet)
    {
        clothesCopiers[2].SetClothes(clothesToSet);
    }

    public SkinnedMeshCopier GetHeadCopier()
    {
        return clothesCopiers[0];
    }

    public SkinnedMeshCopier GetBodyCopier()
    {
        return clothesCopiers[1];
    }

    public SkinnedMeshCopier GetLegsCopier()
    {
        return clothesCopiers[2];
    }

    public SkinnedMeshRenderer GetHeadRenderer()
    {
        // This runs first so that meshRenders has at least as many entries as clothesCopiers
        // before it is indexed.
        CheckRenderes();
        return meshRenders[0];
    }

    public SkinnedMeshRenderer GetBodyRenderer()
    {
        CheckRenderes();
        return meshRenders[1];
    }

    public SkinnedMeshRenderer GetLegsRenderer()
    {
        CheckRenderes();
        return meshRenders[2];
    }

    void CheckRenderes()
    {
        // Only a shorter list is rebuilt; an equal or longer one is kept as it is. For example,
        // three copiers and an empty list produce three entries in copier order.
        if(meshRenders.Count < clothesCopiers.Count)
        {
            meshRenders = new List<SkinnedMeshRenderer>();
            foreach (var copier in clothesCopiers)
            {
                // GetComponent gives null when the copier's GameObject has no SkinnedMeshRenderer,
                // so that slot's getter then returns null.
                meshRenders.Add(copier.gameObject.GetComponent<SkinnedMeshRenderer>());
            }
        }
    }


    public SkinnedMeshCopier GetPartCoppier(UpgradeShop.PetUpgrades part)
    {
        switch(part)
        {
            case UpgradeShop.PetUpgrades.Head:
                return GetHeadCopier();

            case UpgradeShop.PetUpgrades.Body:
                return GetBodyCopier();

            case UpgradeShop.PetUpgrades.Legs:
                return GetLegsCopier();

            // Any PetUpgrades value other than Head, Body or Legs gives null, so callers must
            // check the result.
            default:
                return null;
        }
    }

    public void SetPartClothes(GameObject[] clothesToSet,UpgradeShop.PetUpgrades part)
    {
        // Unlike GetPartCoppier, an unmatched part here is ignored, and no clothes are changed.
        switch (part)
        {
            case UpgradeShop.PetUpgrades.Head:
                SetHeadClothes(clothesToSet);
                break;

            case UpgradeShop.PetUpgrades.Body:
                SetBodyClothes(clothesToSet);
                break;

            case UpgradeShop.PetUpgrades.Legs:
                SetLegsClothes(clothesToSet);
                break;
        }
    }
}
