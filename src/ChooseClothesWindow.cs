/*
 * Lets the player browse outfit pieces on a newly instantiated pet standing on an island. Start
 * keeps a copy of the camera transform, moves the clouds under the camera and seeds five indices
 * from the player's current clothes. It then wires arrow buttons that step those indices with
 * wrap-around. Each step calls UpdateClothes, which rebuilds the pet's meshes from the head, body
 * and legs entries and swaps the island decoration. Cancel restores the camera, closes the window
 * and opens the mini-game window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Chui;

public class ChooseClothesWindow : MonoBehaviour
{
    public GameObject pet;
    public GameObject islandBase;
    public GameObject island;
    public Button headLeft;
    public Button headRight;
    public Button bodyLeft;
    public Button bodyRight;
    public Button legsLeft;
    public Button legsRight;
    public Button thingyLeft;
    public Button thingyRight;
    public Button islandLeft;
    public Button islandRight;
    public GameObject clouds;

    private int currentHead;
    private int currentBody;
    private int currentLegs;
    private int currentThingy;
    private int currentIsland;
    private PetInfo petInfo;
    public Button confirm;
    public Button cancel;
    private TransformCopy cameraTransform;

    private void Start()
    {
        // The clouds follow the camera while the window is open; cancel puts them back under this
        // window.
        clouds.transform.parent = _.perspectiveCamera.transform;
        cameraTransform = new TransformCopy(_.perspectiveCamera.transform);

        currentHead = _.player.CurrentClothes.head;
        currentBody = _.player.CurrentClothes.body;
        currentLegs = _.player.CurrentClothes.legs;
        currentThingy = _.player.CurrentClothes.thingy;
        currentIsland = _.player.CurrentClothes.island;

        // The new pet is also stored in _.petInstance, where other code can reach it.
        GameObject petInstance = UnityEngine.Object.Instantiate (_.petPrefab);
		_.petInstance = petInstance;
        // With worldPositionStays false, the pet takes its local placement under the holder, and
        // the prefab's own rotation is then reapplied as its local rotation.
        petInstance.transform.SetParent(pet.transform, false);
        petInstance.transform.localRotation = _.petPrefab.transform.rotation;
        petInfo = petInstance.GetComponent<PetInfo>();

        // Every index, from head to island, cycles over this one array, so all of them use
        // desc.Length as their range.
        PetLevel.PetLevelDescription[] desc = petInfo.ClothesDescription.desc;

        headRight.SetClickListener((TouchInfo ti) =>
        {
            // Right arrows wrap forward: with 4 entries, index 3 becomes 0.
            currentHead = (currentHead + 1) % desc.Length;
            UpdateClothes();
        });
        headLeft.SetClickListener((TouchInfo ti) =>
        {
            // Left arrows wrap backward: with 4 entries, index 0 becomes 3.
            currentHead = currentHead - 1;
            if (currentHead < 0)
            {
                currentHead = desc.Length - 1;
            }
            UpdateClothes();
        });

        bodyRight.SetClickListener((TouchInfo ti) =>
        {
            currentBody = (currentBody + 1) % desc.Length;
            UpdateClothes();
        });
        bodyLeft.SetClickListener((TouchInfo ti) =>
        {
            currentBody = currentBody - 1;
            if (currentBody < 0)
            {
                currentBody = desc.Length - 1;
            }
            UpdateClothes();
        });

        legsRight.SetClickListener((TouchInfo ti) =>
        {
            currentLegs = (currentLegs + 1) % desc.Length;
            UpdateClothes();
        });
        legsLeft.SetClickListener((TouchInfo ti) =>
        {
            currentLegs = currentLegs - 1;
            if (currentLegs < 0)
            {
                currentLegs = desc.Length - 1;
            }
            UpdateClothes();
        });

        thingyRight.SetClickListener((TouchInfo ti) =>
        {
            currentThingy = (currentThingy + 1) % desc.Length;
            UpdateClothes();
        });
        thingyLeft.SetClickListener((TouchInfo ti) =>
        {
            currentThingy = currentThingy - 1;
            if (currentThingy < 0)
            {
                currentThingy = desc.Length - 1;
            }
            UpdateClothes();
        });

        islandRight.SetClickListener((TouchInfo ti) =>
        {
            currentIsland = (currentIsland + 1) % desc.Length;
            UpdateClothes();
        });
        islandLeft.SetClickListener((TouchInfo ti) =>
        {
            currentIsland =  currentIsland - 1;
            if (currentIsland < 0)
            {
                currentIsland = desc.Length - 1;
            }
            UpdateClothes();
        });

        cancel.SetClickListener((TouchInfo ti) =>
        {
            cameraTransform.Restore(_.perspectiveCamera.transform);
            _.windowManager.CloseWindow(this);
            MiniGameWindow miniGame = _.windowManager.OpenWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
            miniGame.Init(null);
            clouds.transform.parent = this.transform;
        });

        // The island base is placed once here; only the decoration under island changes with each
        // step.
        GameObject islandInstance = UnityEngine.Object.Instantiate(petInfo.ClothesDescription.islandBasePrefab);
		islandInstance.transform.SetParent(islandBase.transform, false);
        islandInstance.transform.localPosition = Vector3.zero;

        UpdateClothes();
    }

    private void UpdateClothes()
    {
        List<GameObject> list = new List<GameObject>();

        // Each part comes from its own entry, so head, body and legs can come from different
        // entries.
        list.AddRange(petInfo.ClothesDescription.desc[currentHead].head);
        list.AddRange(petInfo.ClothesDescription.desc[currentBody].body);
        list.AddRange(petInfo.ClothesDescription.desc[currentLegs].legs);
        petInfo.clothes.GetComponent<SkinnedMeshCopier>().SetClothes(list.ToArray());

        // Object.Destroy defers removal to the end of the frame, so walking the children while
        // destroying them still visits each one.
        foreach (Transform child in island.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // An entry with no island leaves the island holder empty.
        if (petInfo.ClothesDescription.desc[currentIsland].island != null)
        {
            GameObject islandInstance = UnityEngine.Object.Instantiate(petInfo.ClothesDescription.desc[currentIsland].island);
			islandInstance.transform.SetParent(island.transform, false);
        }
    }

    private void Update()
    {
    }
}
