/*
 * Shows another player's pet in its clothes on its island, with the player's name and a friends
 * label, and closes itself from the back button. InitWithFriendResponse picks the clothes entry
 * keyed by the player's current pet and forwards to Init. Init instantiates the pet and the island
 * base before applying the clothes.
 */
using Chui;
using UnityEngine;

public class VisitFriendWindow : MonoBehaviour
{
    public GameObject pet;
    public GameObject islandBase;
    public GameObject island;
    public TextContent playerName;
    public TextContent friendsLabel;

    private PetInfo petInfo;
    public Button backButton;

    public void InitWithFriendResponse(FriendResponse fr)
    {
        Init(fr.playerData.id, fr.playerData.name, fr.playerData.pet, fr.playerData.clothes[fr.playerData.pet], fr.isFriend);
    }


    public void Init(int id, string name, string petName, ClothesModel clothesModel, bool isFriend)
    {
        GameObject petInstance = GameObject.Instantiate(@_.pets.getPrefab(petName));
        petInstance.transform.SetParent(pet.transform, false);
        // Copies the world rotation of the shared pet prefab into the new pet's local rotation.
        petInstance.transform.localRotation = @_.petPrefab.transform.rotation;
        petInfo = petInstance.GetComponent<PetInfo>();

        GameObject islandBaseInstance = GameObject.Instantiate(petInfo.ClothesDescription.islandBasePrefab);
        islandBaseInstance.transform.SetParent(islandBase.transform, false);
        islandBaseInstance.transform.localPosition = Vector3.zero;

        UpdateClothes(clothesModel);

        backButton.SetClickListener(delegate(TouchInfo ti)
        {
            @_.windowManager.CloseWindow(this.gameObject);
        });

        // The label is only ever hidden here, so for a friend it keeps whatever state it has in
        // the scene.
        if(isFriend == false)
        {
            friendsLabel.gameObject.SetActive(false);
        }

        playerName.text = name;
    }

    private void UpdateClothes(ClothesModel clothes)
    {
        petInfo.SetClothes(clothes.head, clothes.body, clothes.legs, petInfo);
        foreach (Transform child in island.transform)
        {
            Destroy(child.gameObject);
        }
        petInfo.SetIsland(island, islandBase, clothes.island, true);
        petInfo.SetThingy(clothes.thingy);
    }

    void Update()
    {

    }
}
