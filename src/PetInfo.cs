/*
 * Manages one pet's look and sound in a Unity scene by mapping ids to clothes, skin textures, an
 * island and a thingy, then swapping in the matching objects and materials. Clothing, island and
 * thingy ids 0 to 4 index the PetLevel description that ClothesDescription loads on first use,
 * larger ids are looked up in SharedItemsCollection, and -1 means the player's current clothes.
 * Each sound method plays a clip and records its id in soundsIds, and OnDestroy cancels every
 * recorded track. Island setup stores islandBaseInstance, which SetThingy and
 * tryToGetThingyPosition later search for a thingyPos child, so the island has to be set before
 * the thingy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PetInfo : MonoBehaviour {
	public string petName;
	public GameObject clothes;
	/// <summary>
	/// Backing cache for ClothesDescription; if it is left null, it is filled on the first read.
	/// </summary>
	public PetLevel clothesDescription;

	private GameObject islandInstance;
	/// <summary>
	/// The object searched for thingyPos: an instance of the base prefab for level islands, or the
	/// island instance itself for shared islands.
	/// </summary>
	private GameObject islandBaseInstance;
	public PetLevel ClothesDescription {
		get { 
			if (clothesDescription != null)
				return clothesDescription;
			// The prefab name is petName plus "_clothes", e.g. "Dog_clothes" for petName "Dog",
			// and that prefab must carry a PetLevel component.
			GameObject clothesPrefab = @_.assetBundle.LoadAsset<GameObject> (petName + "_clothes", false);
			clothesDescription = clothesPrefab.GetComponent<PetLevel> ();
			return clothesDescription;
		}
	}
		


	void Start() {
	}
		
	public bool isPetAtPlayingAnimation() {
		// Checks only Animator layer 0 and its current state, so a state still being blended into
		// does not count yet.
		return this.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("Glasku") ||  
			(this.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("Playing"));
	}


	public void MakePetWave() {
		this.GetComponent<Animator> ().SetTrigger ("Peek");
	}

	#region Managing pet sounds

	public AudioClip happines_v1;
	public AudioClip happines_v2;

	public void MakeHappySound(){
		// Random.Range(0, 2) yields 0 or 1, so a roll of 1 picks happines_v1 and a roll of 0 picks
		// happines_v2, each about half the time.
		RegisterSound(@_.audioManager.playAudioClip (UnityEngine.Random.Range (0, 2) % 2 == 1 ? happines_v1 : happines_v2, false, 1));
	}

	public AudioClip wave_v1;
	public AudioClip wave_v2;
	public void MakeWaveSound() {
		RegisterSound(@_.audioManager.playAudioClip (UnityEngine.Random.Range (0, 2) % 2 == 1 ? wave_v1 : wave_v2, false, 1));
	}
		
	public AudioClip boredWave;
	public void MakeBoredSound() {
		RegisterSound(@_.audioManager.playAudioClip (boredWave, false, 1));
	}
		
	public AudioClip hungryWave;
	public void MakeHungrySound() {
		RegisterSound(@_.audioManager.playAudioClip (hungryWave, false, 1));
	}
		
	public AudioClip sleepStartWave;
	public void MakeSleepStartSound() {
		RegisterSound(@_.audioManager.playAudioClip (sleepStartWave, false, 1));
	}
		
	public AudioClip sleepLoopWave;
	/// <summary>
	/// Stays -1 until MakeSleepLoopSound runs; it is the only track id kept apart from soundsIds,
	/// so StopSleeping and CancelSleepingSound can cancel the loop.
	/// </summary>
	private int sleepingLoopId = -1;
	public void MakeSleepLoopSound() {
		// The clip is played with looping on, and its id is also registered so OnDestroy stops it
		// as well.
		sleepingLoopId = @_.audioManager.playAudioClip (sleepLoopWave, true, 1);
		RegisterSound (sleepingLoopId);
	}
		
	public AudioClip playPingPongWave;
	public void MakePingPongSound() {
		RegisterSound(@_.audioManager.playAudioClip (playPingPongWave, false, 1));
	}

	public AudioClip eatWave;
	public void MakeEatSound () {
		RegisterSound(@_.audioManager.playAudioClip (eatWave, false, 1));
	}

	public AudioClip happyJumpSound;
	public void MakeHappyJumpSound () {
		RegisterSound(@_.audioManager.playAudioClip (happyJumpSound, false, 1));
	}

	public AudioClip buyInShopSound;
	public void MakeBuyinShopSound() {
		RegisterSound(@_.audioManager.playAudioClip (buyInShopSound, false, 1));
	}

	public AudioClip butterflySound;
	public void MakeButterflyAwwwwwwwSound() {
		// This overload returns the track id through a callback, so registration happens when the
		// callback runs, not when playAudioClip returns.
		@_.audioManager.playAudioClip (butterflySound, 1.5f, 
			(int value) => {
			RegisterSound(value);
		});
	}

	#endregion

	#region Sound clean up
	/// <summary>
	/// Ids of tracks started by this pet; OnDestroy cancels them all together.
	/// </summary>
	List<int> soundsIds = new List<int>();

	public void RegisterSound(int toRegister) {
		// Negative ids are dropped and never recorded.
		if (toRegister < 0)
			return;

		// Pruning is lazy: only when more than 20 ids are held, e.g. on the 22nd add, are ids that
		// CheckIfPlaying reports as stopped removed.
		if (soundsIds.Count > 20) {
			soundsIds.RemoveAll(
				(int id) => {
					return !@_.audioManager.CheckIfPlaying(id);
				}
			);
		}

		soundsIds.Add (toRegister);
	}
		
	void OnDestroy() {
		// Each recorded id is cancelled with string.Empty passed as the name argument.
		soundsIds.ForEach(
			(int id) => {
				@_.audioManager.CancelTrackWithIdOrName(id, string.Empty);
			}
		);
	}


	#endregion


	public void StopSleeping() {
		this.GetComponent<Animator> ().SetBool ("Sleeping", false);
		// Cancels the loop by its stored id and by the clip's name, so sleepLoopWave must be
		// assigned or reading its name throws.
		@_.audioManager.CancelTrackWithIdOrName(sleepingLoopId, sleepLoopWave.name);
	}

	public void CancelSleepingSound() {
		@_.audioManager.CancelTrackWithIdOrName(sleepingLoopId, sleepLoopWave.name);
	}


	/// <summary>
	/// Lets a caller supply the base before SetThingy runs; tryToSetIsland later overwrites it.
	/// </summary>
	public void SetIslandBase(GameObject islandBase) {
		this.islandBaseInstance = islandBase;
	}

	/// <summary>
	/// Clears the old children, then bakes every part into one mesh, with each part's transform in
	/// world space, one submesh per part and the part's material on it.
	/// </summary>
	public void UpdateThingy(GameObject thingy, GameObject[] parts) {
		// GameObject.Destroy is deferred to the end of the frame, so the old children still exist
		// while the new mesh is built.
		foreach(Transform child in thingy.transform) 
			GameObject.Destroy(child.gameObject);

		CombineInstance[] combine = new CombineInstance[parts.Length];

		List<Material> materials = new List<Material> ();
		for (int i = 0; i < parts.Length; i++) {
			// Every part needs a MeshFilter and a MeshRenderer; if either is missing, this loop
			// throws.
			MeshFilter meshFilter = parts[i].GetComponent<MeshFilter> ();
			combine [i].mesh = meshFilter.sharedMesh;
			combine [i].transform = meshFilter.transform.localToWorldMatrix;

			// One material per part, in part order, so the renderer's materials line up with the
			// submeshes.
			materials.Add (parts [i].GetComponent<MeshRenderer> ().sharedMaterial);	
		}

		if (thingy.GetComponent<MeshFilter> () == null)
			thingy.AddComponent<MeshFilter> ();

		if (thingy.GetComponent<MeshRenderer> () == null)
			thingy.AddComponent<MeshRenderer> ();

		// A new Mesh is assigned before combining so the combine does not write into a mesh held
		// by another object; the one baked before is destroyed.
		Destroy (thingy.GetComponent<MeshFilter> ().mesh);
		thingy.GetComponent<MeshFilter> ().mesh = new Mesh ();
		thingy.GetComponent<MeshFilter> ().mesh.CombineMeshes (combine, false);

		thingy.GetComponent<MeshRenderer> ().materials = materials.ToArray ();

	}

	public GameObject UpdateThingyFromPrefab(GameObject thingy, GameObject prefab) {
		// Removes the MeshFilter and MeshRenderer that an earlier UpdateThingy bake may have
		// added, so a baked mesh and a prefab instance are not shown together.
		if (thingy.GetComponent<MeshRenderer>() != null )
			Destroy(thingy.GetComponent<MeshRenderer>());

		if (thingy.GetComponent<MeshFilter>() != null )
			Destroy(thingy.GetComponent<MeshFilter>());

		foreach(Transform child in thingy.transform) 
			GameObject.Destroy(child.gameObject);

		if (prefab != null) 
		{
			GameObject instance = Instantiate(prefab);
			// Passing worldPositionStays as false keeps the prefab's own local position, rotation
			// and scale relative to thingy.
			instance.transform.SetParent(thingy.transform, false);
			// A layer named MiniGame must exist in the project's layer settings.
			instance.layer = LayerMask.NameToLayer("MiniGame");
			return instance;
		}
		return null;
	}

	#region Clothing settings

	public void CheckAndSetPetDirt() {
		// Only the player's current pet shows dirt, and only while Sad is set; any other pet is
		// made clean and its black value is reset to 0.
		if (@_.player.isCurrentPet(petName) && @_.Sad) {
			this.GetComponent<PetMaterialsContainer> ().SetDirty (true);
		} else {
			this.GetComponent<PetMaterialsContainer> ().SetMaterialBlackValue (0, 0f);
			this.GetComponent<PetMaterialsContainer> ().SetDirty (false);
		}
	}

	private Material LoadClothesMaterial(UpgradeShop.PetUpgrades upgrade) {
		return Resources.Load<Material> (string.Format ("Models/{0}_clothes/Materials/{1}_{2}{3}",
			Utilities.UppercaseFirst (petName), petName, upgrade.ToString ().ToLower (), "_dirt"));
	}

	public void AnimateChangePart(UpgradeShop.PetUpgrades partToAnimate, 
		int itemId, Texture dissolveTexture) {
		// Island and thingy are not worn parts, and SetPartOfClothes has no case for them either.
		if (partToAnimate == UpgradeShop.PetUpgrades.Island || partToAnimate == UpgradeShop.PetUpgrades.Thingy)
			return;
		
		// The copy must be taken before SetPartOfClothes replaces the part, because it clones
		// whatever the part copier currently shows.
		GameObject oldClothes = CreateCopyOfClothes (dissolveTexture, partToAnimate);
		// The old copy runs _Dissolve from 0 to 1 while the new part below runs from 1 to 0, both
		// with the 1.25 duration set in AnimateMaterials.
		AnimateMaterials (oldClothes.GetComponent<SkinnedMeshRenderer>().materials, 0, 1, null);

		SetPartOfClothes (partToAnimate, itemId);
		Material[] newCloths = ChangeClothesShader (dissolveTexture, 1, partToAnimate);
		AnimateMaterials (newCloths, 1, 0, 
			() => {
				// Cleanup is tied only to the new part's animation ending: its materials go back
				// to Unlit/Texture and the old copy is destroyed then.
				RestoreMaterials (newCloths);
				Destroy (oldClothes); 
			});
	}

	private GameObject CreateCopyOfClothes (Texture dissolveTexture, 
		UpgradeShop.PetUpgrades partToAnimate) {
		GameObject objectToCopy = clothes.GetComponent<PetSkinnedMeshContainer> ().GetPartCoppier (partToAnimate).gameObject;
		GameObject copy = Instantiate<GameObject> (objectToCopy);
		// Parent, local scale, local rotation and world position all match the original, so the
		// copy overlays it exactly.
		copy.transform.parent = objectToCopy.transform.parent;
		copy.transform.localScale = objectToCopy.transform.localScale;
		copy.transform.localRotation = objectToCopy.transform.localRotation;

		copy.transform.position = objectToCopy.transform.position;

		SkinnedMeshRenderer renderer = copy.GetComponent<SkinnedMeshRenderer> ();
		copy.GetComponent<SkinnedMeshCopier> ().SetClothes (copy.GetComponent<SkinnedMeshCopier> ().clothes);

		changeMaterialToclothesDissolve (renderer.materials, dissolveTexture);
		return copy;
	}

	private void changeMaterialToclothesDissolve(Material[] toChange, Texture dissolveTexture, float value = 0) {
		for (int i = 0; i < toChange.Length; i++) {
			// The texture is read before the shader swap and copied into _Diffuse, so the dissolve
			// shader draws the same texture.
			Texture mainTexture = toChange [i].mainTexture;
			// Shader.Find returns null for a shader that is not included in the build.
			toChange [i].shader = Shader.Find ("Pets/ClothesDissolve");

			toChange [i].SetTexture ("_Diffuse", mainTexture);
			toChange [i].SetTexture ("_CutMask", dissolveTexture);
			toChange [i].SetFloat ("_Dissolve", value);
		}
	}

	private Material[] ChangeClothesShader(Texture dissolveTexture, float startValue, 
		UpgradeShop.PetUpgrades partToAnimate) {
		PetSkinnedMeshContainer container = clothes.GetComponent<PetSkinnedMeshContainer> ();
		SkinnedMeshRenderer renderer = container.GetPartCoppier (partToAnimate)
			.GetComponent<SkinnedMeshRenderer> ();

		changeMaterialToclothesDissolve (renderer.materials, dissolveTexture, startValue);

		// renderer.materials returns the renderer's own material instances, so this array holds
		// the materials just switched to the dissolve shader.
		return renderer.materials;
	}

	private void AnimateMaterials(Material[] toAnimate, float startValue, float endValue, System.Action action) {
		PetSkinnedMeshContainer container = clothes.GetComponent<PetSkinnedMeshContainer> ();
		// Each call adds a new AnimateClothes component to the container object, so the two
		// animations in AnimateChangePart run side by side.
		AnimateClothes anim = container.gameObject.AddComponent<AnimateClothes> ();
		anim.InitAnimation (1.25f, startValue, endValue, toAnimate, "_Dissolve", 
			() => {
			if (action != null)
				action ();
		});
	}

	public void RestoreMaterials(Material[] toAnimate) {
		foreach (Material material in toAnimate) {
			// Only the shader changes; the main texture was never cleared, so Unlit/Texture still
			// draws it.
			material.shader = Shader.Find ("Unlit/Texture");
		}
	}

	public void SetClothes (ClothesModel clothesModel, PetInfo petInfo = null) {
		Debug.Log ("clothes " + clothesModel.ToString ());
		SetClothes (clothesModel.head, clothesModel.body, clothesModel.legs, petInfo);
	}

	public void SetPartOfClothes(UpgradeShop.PetUpgrades part, int value, PetInfo petinfo = null) {
		// Only Head, Body and Legs are handled; any other part is ignored.
		switch (part) {
		case UpgradeShop.PetUpgrades.Head:
			this.SetHead (value, petinfo);
			break;
		case UpgradeShop.PetUpgrades.Body:
			this.SetBody (value, petinfo);
			break;
		case UpgradeShop.PetUpgrades.Legs:
			this.SetLegs (value, petinfo);
			break;
		}
	}

	public void SetHead(int head = -1, PetInfo petInfo = null) {
		// petInfo decides whose clothes container receives the parts, while the level and item
		// variant are still chosen from this pet's description and petName.
		petInfo = (petInfo == null ? this : petInfo);
		List<GameObject> clothesParts = new  List<GameObject> ();
		if (head == -1)
			head = @_.player.CurrentClothes.head;

		
		GameObject[] clothesPartsToAdd = null;
		// Ids 0 to 4 are levels, e.g. head 2 uses desc[2].head; larger ids are shared items, each
		// giving one object for this pet.
		if (head <= 4)
			clothesPartsToAdd = ClothesDescription.desc [head].head;
		else
			clothesPartsToAdd = new GameObject[] { SharedItemsCollection.Instance.getItemByUniqueID(head).getVersionForPet(petName) };

		clothesParts.AddRange (clothesPartsToAdd);
		petInfo.clothes.GetComponent<PetSkinnedMeshContainer> ().SetHeadClothes(clothesParts.ToArray ());
	}

	public void SetBody(int body = -1, PetInfo petInfo = null) {
		petInfo = (petInfo == null ? this : petInfo);
		List<GameObject> clothesParts = new  List<GameObject> ();

		this.GetComponent<PetMaterialsContainer> ().SetShirt (false);

		if (body == -1)
			body = @_.player.CurrentClothes.body;

		// Basic bodies never count as shirts; for a shared item, its isShirt flag goes to
		// PetMaterialsContainer.
		if (body <= 4) {
			clothesParts.AddRange (this.GetBasicBodyGameObjects(body));
			this.GetComponent<PetMaterialsContainer> ().SetShirt (false);
		} else {
			SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(body);
			this.GetComponent<PetMaterialsContainer> ().SetShirt (item.isShirt);
			clothesParts.AddRange (new GameObject[] { item.getVersionForPet(this.petName) });
		}

		petInfo.clothes.GetComponent<PetSkinnedMeshContainer> ().SetBodyClothes(clothesParts.ToArray ());
	}

	public void SetShirt(string materialName) {
		Debug.LogError (materialName);
		List<GameObject> clothesParts = new  List<GameObject> ();

		SharedItemsCollection.SharedItem item = SharedItemsCollection.Instance.getItemByUniqueID(45);
		this.GetComponent<PetMaterialsContainer> ().SetShirt (item.isShirt);
		clothesParts.AddRange (new GameObject[] { item.getShirtForPet(this.petName, materialName) });

		clothes.GetComponent<PetSkinnedMeshContainer> ().SetBodyClothes(clothesParts.ToArray ());
	}

	private GameObject[] GetBasicBodyGameObjects(int level){
		return ClothesDescription.desc [level].body;
	}

	public void SetLegs(int legs = -1, PetInfo petInfo = null) {
		petInfo = (petInfo == null ? this : petInfo);
		List<GameObject> clothesParts = new List<GameObject> ();
		if (legs == -1)
			legs = @_.player.CurrentClothes.legs;

		// Follows the same rule as SetHead, with levels 0 to 4 and larger ids as shared items,
		// written as one expression.
		clothesParts.AddRange (legs <= 4 ? ClothesDescription.desc [legs].legs : new GameObject[] {SharedItemsCollection.Instance.getItemByUniqueID(legs).getVersionForPet(petName)});
		petInfo.clothes.GetComponent<PetSkinnedMeshContainer> ().SetLegsClothes(clothesParts.ToArray ());
	}

	/// <summary>
	/// Applies head, body and legs in that order, and each -1 reads the player's current clothes
	/// separately.
	/// </summary>
	public void SetClothes (int head = -1, int body = -1, int legs = -1, PetInfo petInfo = null)
	{
		SetHead (head, petInfo);
		SetBody (body, petInfo);
		SetLegs (legs, petInfo);
	}
	#endregion

	#region Skin

	public void SetSkin(int skinId=0, bool forceMaterialInstace = false)
	{
		// Zero means unspecified: the player's saved skin for this pet is used first, then the
		// content's basic_skin_id; if that is also 0, the standard textures are loaded.
		if(skinId == 0) {
			if(@_.player.playerData.clothes.ContainsKey(petName))
				skinId = @_.player.playerData.clothes[petName].skin;
			else
				skinId = @_.gameModel.content.getAnimal(petName).basic_skin_id;
		}

		if (skinId == 0) {
			ChangePetMaterial(LoadStandardPetTexture(), LoadStandardEyesTexture(), forceMaterialInstace);
			this.GetComponent<PetMaterialsContainer> ().SetMaterialBlackValue (0, 0f);
			return;
		}

		SharedItemsCollection.Skin skin = SharedItemsCollection.Instance.getItemByUniqueID(skinId) as SharedItemsCollection.Skin;

		// A skin made for another pet, or an id that is not a Skin, leaves the textures unchanged,
		// but black value and dirt are still reset below.
		if (skin != null && this.petName.Equals (skin.petRequired)) {
			ChangePetMaterial (skin.getMainSkinTexture (), skin.getEyeSkinTexture (), forceMaterialInstace);
		}

		this.GetComponent<PetMaterialsContainer> ().SetMaterialBlackValue (0, 0f);
		this.GetComponent<PetMaterialsContainer> ().SetDirty (false);
	}

	public void ChangePetMaterial(Texture mainTexture, Texture eyesTexture, bool forceMaterialInstace){
		this.GetComponent<PetMaterialsContainer> ().ChangeTextures (mainTexture, eyesTexture, forceMaterialInstace);
		this.GetComponent<PetMaterialsContainer> ().SetMaterialBlackValue (0, 0f);
	}

	public void ClearBlackEyes() {
		this.GetComponent<PetMaterialsContainer> ().SetMaterialBlackValue (0, 0f);
	}

	#endregion

	#region island and Thingy
	public GameObject SetThingy(int thingy = -1, Transform thingyPos = null) {
		// Returns null without changing anything until an island base is known.
		if (islandBaseInstance == null)
			return null;

		if (thingy == -1)
			thingy = @_.player.CurrentClothes.thingy;

		if (thingyPos == null) {
			// FindChild matches direct children by name, so thingyPos must sit directly under the
			// base.
			Transform parent = islandBaseInstance.transform.FindChild ("thingyPos");
			if (parent == null)
				return null;
			thingyPos = parent;
		}


		if (thingyPos != null) 
			return GetThingy(thingy, thingyPos);

		return null;
	}

	public GameObject GetThingy(int thingy, Transform thingyPos) {
		// Levels with a thingyPrefab instantiate it; otherwise the level's thingy parts are baked
		// into thingyPos and null is returned, since no new object was made.
		if (thingy <= 4) {
			if (ClothesDescription.desc [thingy].thingyPrefab != null) {
				return UpdateThingyFromPrefab (thingyPos.gameObject, ClothesDescription.desc [thingy].thingyPrefab);
			}
			else {
				UpdateThingy (thingyPos.gameObject, ClothesDescription.desc [thingy].thingy);
				return null;
			}
		}

		return UpdateThingyFromPrefab (thingyPos.gameObject, 
			SharedItemsCollection.Instance.getItemByUniqueID(thingy).getGameObject(-1));
	}

	public void SetIsland(GameObject island, GameObject islandBase, int islandNr = -1, bool allowThingy = true) {
		if (islandNr == -1)
			islandNr = @_.player.CurrentClothes.island;

		// Shared islands (ids above 4) act as their own base, while level islands get the pet's
		// islandBasePrefab in tryToSetIsland.
		GameObject item = islandNr <= 4 ? 
			ClothesDescription.desc[islandNr].island 
			: SharedItemsCollection.Instance.getItemByUniqueID(islandNr).getGameObject(-1);
			

		tryToSetIsland (item, islandNr > 4, islandBase, island);
			
		// Restores the saved thingy of the pet on @_.petInstance, which need not be this pet, and
		// only if saved clothes exist for that pet.
		if (allowThingy && @_.petInstance != null && @_.player.playerData.clothes.ContainsKey(@_.petInstance.GetComponent<PetInfo>().petName))
			SetThingy (@_.player.playerData.clothes[@_.petInstance.GetComponent<PetInfo>().petName].thingy, null);

	}

	public void SetMiniGameIsland(int island = -1) {
		// Uses the mini game window's island when that window is open; otherwise SetChooserIsland
		// runs, which does nothing unless the pet chooser window is open.
		GameObject miniGameWindow = @_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.miniGameWindow);
		if (miniGameWindow != null) {
			MiniGameWindow miniGameWindowComponent = miniGameWindow.GetComponent<MiniGameWindow> ();
			SetIsland(
				miniGameWindowComponent.petIslandContainer.island, 
				miniGameWindowComponent.petIslandContainer.islandBase, 
				island,
				true
			);
		}
		else
			SetChooserIsland (island);
	}

	public void SetChooserIsland(int island = -1) {
		GameObject petChooserWindow = @_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.petChooserWindow);
		if (petChooserWindow != null) {
			PetChooserWindow petChooserWindowComponent = petChooserWindow.GetComponent<PetChooserWindow> ();
			SetIsland(
				petChooserWindowComponent.island, 
				petChooserWindowComponent.islandBase, 
				island,
				true
			);
		}
	}

	public Vector3 tryToGetThingyPosition() {
		if (islandBaseInstance != null) {
			// Returns Vector3.zero when there is no base or no thingyPos child; otherwise
			// thingyPos's world position passed through getWithZ(0).
			Transform parent = islandBaseInstance.transform.FindChild ("thingyPos");
			if (parent != null)
				return parent.position.getWithZ(0); 
		}

		return Vector3.zero;
	}
		

	void tryToSetIsland(GameObject item, bool sharedIsland, GameObject islandBase, GameObject island) {
		//clear
		float resizeParameter = islandBase.transform.lossyScale.x;
		// The scale is read before clearing, and the destroyed children remain until the frame
		// ends.
		foreach (Transform child in islandBase.transform) {
			GameObject.Destroy(child.gameObject);
		}

		foreach (Transform child in island.transform) {
			GameObject.Destroy(child.gameObject);
		}


		// Level islands get a new base from islandBasePrefab; shared islands skip it and become
		// the base below, so SetThingy searches them for thingyPos.
		if (!sharedIsland) {
			islandBaseInstance = Instantiate (ClothesDescription.islandBasePrefab);
			islandBaseInstance.transform.SetParent (islandBase.transform, false);
			islandBaseInstance.transform.localPosition = Vector3.zero;

			FindAndRescaleParticles (islandBaseInstance, resizeParameter);
		}

		if (item != null) {
			islandInstance = Instantiate (item);
			islandInstance.transform.SetParent (island.transform, false);
			islandInstance.transform.localPosition = Vector3.zero;

			FindAndRescaleParticles (islandInstance, resizeParameter);

			if (sharedIsland)
				islandBaseInstance = islandInstance;
		}
	}

	private Texture LoadStandardPetTexture() {
		// Tries the asset bundle first, then Resources at Models/Skins/Textures/<petName>_diff,
		// and returns null if neither has the texture.
		Texture tex = @_.assetBundle.LoadAsset<Texture>(string.Format("{0}_diff", petName), false);
		if (tex == null) {
			tex = Resources.Load<Texture> (string.Format ("Models/Skins/Textures/{0}_diff", petName));
		}
		return tex;
	}

	private Texture LoadStandardEyesTexture() {
		Texture tex = @_.assetBundle.LoadAsset<Texture>(string.Format("{0}_diff_eyes", petName), false);
		if (tex == null) {
			tex = Resources.Load<Texture> (string.Format ("Models/Skins/Textures/{0}_diff_eyes", petName));
		}
		return tex;
	}

	void FindAndRescaleParticles(GameObject particleParent, float resizeParameter) {
	}


	#endregion
}
