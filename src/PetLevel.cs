/*
 * Per-pet clothing levels: each desc entry lists head, body, legs and thingy objects and an
 * island, alongside one island base prefab.
 */
using UnityEngine;
using System;

public class PetLevel : MonoBehaviour {
	public GameObject islandBasePrefab;
	public PetLevelDescription[] desc;

	[Serializable]
	public class PetLevelDescription {
		[HideInInspector]
		public string name;
		public GameObject[] head;
		public GameObject[] body;
		public GameObject[] legs;
		public GameObject[] thingy;
		public GameObject thingyPrefab;
		public GameObject island;
	}

}
