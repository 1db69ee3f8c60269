/*
 * Lets a new player pick a pet and a name. Start is a coroutine: it saves the camera transform,
 * shows the first pet and wires arrows that cycle through _.pets by destroying and recreating the
 * shown instance. It then opens the name popup and, one frame later, takes over the popup's accept
 * button so the name is only stored here. Choose sends the stored name and pet to the endpoints.
 * On reply, it opens the mini-game window and restores the camera.
 */
using System.Collections;
using UnityEngine;
using Chui;

public class ChoosePetWindow : MonoBehaviour
{
    public GameObject pet;
    public GameObject islandBase;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject chooseButton;
    public GameObject clouds;

    private GameObject instance;
    private int current;
    private TransformCopy cameraTransform;
    private string playerName;

    private IEnumerator Start()
    {
        cameraTransform = new TransformCopy(_.perspectiveCamera.transform);

        CreateInstance();

        clouds.transform.parent = _.perspectiveCamera.transform;

        leftArrow.GetComponent<Button>().SetClickListener((TouchInfo ti) =>
        {
            // With 3 pets, index 0 wraps to 2; the right arrow takes 2 back to 0.
            current = current-1;
            if (current < 0)
            {
                current = _.pets.Length - 1;
            }
            Destroy(instance);
            CreateInstance();
        });

        rightArrow.GetComponent<Button>().SetClickListener((TouchInfo ti) =>
        {
            current = (current + 1) % _.pets.Length;
            Destroy(instance);
            CreateInstance();
        });

        chooseButton.GetComponent<Button>().SetClickListener((TouchInfo ti) =>
        {
            // playerName is set only by the popup's accept handler below, so until then it is
            // still unset when sent.
            _.endpoints.ChoosePet(playerName, _.pets[current].name, delegate(PlayerData playerData)
            {
                _.windowManager.CloseWindow(this.gameObject);
                MiniGameWindow miniGame = _.windowManager.OpenWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
                miniGame.Init(null);
                cameraTransform.Restore(_.perspectiveCamera.transform);
                clouds.transform.parent = this.transform;
            });
        });

        ChooseNamePopup popup = _.windowManager.OpenWindow(_.WindowsCatalogue.chooseNamePopup).GetComponent<ChooseNamePopup>();
        gameObject.name = popup.label.text;
        // Replaces the popup's own accept handler, so here the name is only stored and the popup
        // closed; set a frame later, once the popup's Start has set its own.
        yield return null;
        popup.acceptButton.OnClicked.Set(delegate(Chui.TouchInfo ti)
        {
            playerName = popup.label.text;
            _.windowManager.CloseWindow(popup);
            return true;
        });
    }

    private void CreateInstance()
    {
		instance = Instantiate(_.pets[current].prefab);

        instance.transform.SetParent(pet.transform, false);
        instance.transform.localRotation = _.pets[current].prefab.transform.rotation;
        // The prefab must carry an Animator, which gets the PlayAction trigger each time a pet is
        // shown.
        instance.GetComponent<Animator>().SetTrigger("PlayAction");

        foreach (Transform child in islandBase.transform)
        {
            Destroy (child.gameObject);
        }

        // A pet without PetInfo leaves the island base empty after the clearing above.
        if (_.pets[current].prefab.GetComponent<PetInfo>() != null)
        {
            GameObject islandInstance = Instantiate (_.pets[current].prefab.GetComponent<PetInfo>().ClothesDescription.islandBasePrefab);
            islandInstance.transform.SetParent(islandBase.transform, false);
            islandInstance.transform.localPosition = Vector3.zero;
        }
    }
}
