/*
 * Drives the curtain that covers a locked pet. SetCurtainForPet styles its cloth material for one
 * pet. StartPetUnlockAnimation turns on per-frame copying of blackMaterialValue into the shared
 * pet instance's materials, and EndOfUnlockAnimation stops that, cheers the pet and destroys the
 * curtain. UnlockPet asks the server to unlock the next pet, then walks the player through clouds
 * and a popup back to the mini-game window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CurtainScirpt : MonoBehaviour {
	public GameObject curtain;
	public List<CurtainInformations> curtainsVersions;
	public CurtainInformations deafultVersion;
	public float blackMaterialValue;
	private bool animateMaterial;

	[Serializable]
	public class CurtainInformations {
		public string petName;
		public Texture texture;
		public int tileX, tileY;
		public Color tintColor = Color.white;
	}

	public void SetCurtainForPet(string name) {
		// A pet with no matching entry falls back to deafultVersion; if several entries share a
		// name, Find takes the first.
		CurtainInformations cInfo = curtainsVersions.Find(x=>x.petName == name);
		if(cInfo == null) {
			cInfo = deafultVersion;
		}
		Material mat = curtain.GetComponent<Renderer>().material;
		mat.SetTexture("_Tiled", cInfo.texture);
		mat.SetColor("_Tint", cInfo.tintColor);
		// Tile counts become the texture scale, so tileX 4 and tileY 2 repeat the texture four
		// times across and twice down.
		mat.SetTextureScale("_Tiled", new Vector2(cInfo.tileX, cInfo.tileY));
	}

	public void ClearCloth() {
		curtain.GetComponent<Cloth>().ClearTransformMotion();
	}

	public void StartPetUnlockAnimation(float speed) {
		animateMaterial = true;
	}

	public void EndOfUnlockAnimation() {
		animateMaterial = false;
		if(@_.petInstance != null) {
			@_.petInstance.GetComponent<Animator>().SetTrigger("Happy");
		}		
		// Destroys the whole curtain object, so PetChooserWindow finds its reference null and
		// loads a fresh curtain for the next locked pet.
		Destroy(gameObject);
	}

	public void UnlockPet() {		
		// The unlocked pet is the one after the player's current pet in the content sequence.
		string newPetName = @_.gameModel.content.getNextPetID(@_.player.playerData.pet);
		Closet.UnlockPet(newPetName, (cb) => {
			// The server's player data replaces the local copy before any window reads the pet
			// count from it.
			@_.player.playerData = cb;

			@_.windowManager.cloudTransition.ShowClouds();
			@_.windowManager.cloudTransition.EnableTouchInput(true);

			ModalPopup popup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>();
			popup.MoveBeforeClouds();

			popup.Init(@_.lockit.Get("unlock_new_pet_modal", @_.language, new object[] { newPetName }), ()=> {
				@_.windowManager.cloudTransition.HideClouds();
				@_.windowManager.CloseAllWindows();
				@_.windowManager.cloudTransition.EnableTouchInput(true);
				MiniGameWindow miniGameWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
				miniGameWindow.Init(null);
				// The rate-us popup appears only when the game was never rated and exactly one pet
				// is owned.
				if(!@_.player.IsGameRated() && @_.player.playerData.ownedPets == 1) {
					miniGameWindow.ShowRateUsPopup();
				}
			}, null);
			// The second end event turns touch input back on once the cloud animation ends.
			@_.windowManager.cloudTransition.SetCloudsAnimationEndEvents(() => { }, () => {
				@_.windowManager.cloudTransition.EnableTouchInput(true);
			});
		});
	}

	public void StartUnlockAudio() {
		@_.audioManager.playAudio("Button_Unlock_new_pet");
	}
	
	// Update is called once per frame
	public void Update () {
		if(animateMaterial && @_.petInstance != null) {
			// While the flag is set, the body and eyes materials at index 2 take whatever
			// blackMaterialValue holds in that frame.
			@_.petInstance.GetComponent<PetMaterialsContainer>().materials[2].bodyMat.SetFloat("_Black", blackMaterialValue);
			@_.petInstance.GetComponent<PetMaterialsContainer>().materials[2].eyesMat.SetFloat("_Black", blackMaterialValue);
		}
	}	
}
