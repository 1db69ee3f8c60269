/*
 * Clears the children of the pet, island base and island holders while keeping the holders
 * themselves; a missing holder is skipped.
 */
using UnityEngine;

public class PetAndIslandContainer : MonoBehaviour {

    public GameObject pet, islandBase, island;

    public void DestroyIslandThings()
    {
        DestroyObjectChildren(islandBase);
        DestroyObjectChildren(island);
    }

    public void DestroyAll()
    {
        DestroyObjectChildren(pet);
        DestroyObjectChildren(islandBase);
        DestroyObjectChildren(island);
    }

    public void DestroyPet()
    {
        DestroyObjectChildren(pet);
    }

    private void DestroyObjectChildren(GameObject gameObj)
    {
        if (gameObj == null)
        {
            return;
        }
        // Unity's Destroy takes effect at the end of the frame, so the loop can keep walking the
        // children.
        foreach (Transform tr in gameObj.transform)
        {
            Destroy(tr.gameObject);
        }
    }
}
