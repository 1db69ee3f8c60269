/*
 * Shows a pet preview window. Init creates the named pet prefab under the pet anchor, places that
 * pet's island base prefab under islandBase, dresses the pet from a ClothesModel, wires the back
 * button to close the window, then deletes cloud objects from the base. UpdateClothes relies on
 * petInfo, which Init assigns first.
 */
using UnityEngine;
using Chui;

public class PetViewWindow : MonoBehaviour {

    public Button backButton;
    public GameObject pet;
    public GameObject islandBase;
    public GameObject island;
    PetInfo petInfo;


    public void Init(string petName, ClothesModel clothesModel){
        GameObject petInstance = Instantiate(_.pets.getPrefab(petName));
        petInstance.transform.SetParent(pet.transform, false);
        // The prefab's world rotation is applied as the instance's local rotation under the pet
        // anchor.
        petInstance.transform.localRotation = _.petPrefab.transform.rotation;
        petInfo = petInstance.GetComponent<PetInfo>();


        GameObject islandBaseInstance = Instantiate(petInfo.clothesDescription.islandBasePrefab);
        islandBaseInstance.transform.SetParent(islandBase.transform, false);
        islandBaseInstance.transform.localPosition = Vector3.zero;


        UpdateClothes(clothesModel);





        backButton.SetClickListener((ti) => {
            _.windowManager.CloseWindow(this.gameObject);
        });


        // The name match ignores case, so "Cloud_01" and "bigcloud" are both removed;
        // GetComponentsInChildren also returns islandBase's own transform.
        foreach(var model in this.islandBase.GetComponentsInChildren<Transform>()){
            if(model.name.ToLower().IndexOf("cloud") >= 0){
                Destroy(model.gameObject);
            }
        }
    }

    void UpdateClothes(ClothesModel clothes){
        petInfo.SetClothes(clothes.head, clothes.body, clothes.legs, petInfo);

        // Old island children are cleared before SetIsland rebuilds them, so repeated calls don't
        // stack islands.
        foreach (Transform child in island.transform){
            Destroy(child.gameObject);
        }
        petInfo.SetIsland(island, islandBase, clothes.island, true);
        petInfo.SetThingy(clothes.thingy, null);

    }
}
