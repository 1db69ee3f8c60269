/*
 * Serialized list of pets with lazily loaded prefabs, plus preloading and lookup by name. Lookups
 * scan pets in order and return the first exact name match, or null when there is none.
 */
using UnityEngine;
using System;

public class Pets : MonoBehaviour {
	[Serializable]
	public class Pet {
		public string name;
		public string assetName;
		public string path;
		private GameObject _prefab;

		public GameObject prefab {
			get { 
				if(_prefab == null) {
					LoadPrefab ();
				} 
				return _prefab;
			}
		}

		/// <summary>
		/// Resources at path is tried first, then the asset bundle by assetName; a null result is
		/// retried on every access.
		/// </summary>
		public void LoadPrefab() {
			if (_prefab == null) {
				if (!string.IsNullOrEmpty (path)) {
					_prefab = Resources.Load<GameObject>(path);
				}
				if (_prefab == null) {
					_prefab = @_.assetBundle.LoadAsset<GameObject>(assetName);				
				}
			}
			
		}
	}

	public void PreloadTutorialPets() {
		@_.assetBundle.LoadAsset<GameObject>("Dog_prefab",true);
		@_.assetBundle.LoadAsset<GameObject> ("Bunny_prefab",true);
	}

	public void PreloadPets() {
		foreach (Pet pet in pets) {
			@_.assetBundle.LoadAsset<GameObject>(pet.assetName,true);	
		}
	}

	public Pet[] pets;

	public Pet this[int i] {
		get { return pets[i]; }
		set { pets[i] = value; }
	}



	public int Length {
		get { return pets.Length; } 
	}

	public GameObject getPrefab(string name) {
		foreach (Pet pet in pets) {
			if (pet.name == name) {
				return pet.prefab;
			}
		}

		return null;
	}

	public Pet getPet(string name) {
		foreach (Pet pet in pets) {
			if (pet.name == name) {
				return pet;
			}
		}

		return null;
	}
}
