/*
 * Plain data for a versioned list of bundles; PrintAllBuns logs each name at error level.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundlesModel{
	public List<BundleModel> allBundles;
	public int version;

	public void PrintAllBuns(){
		for(int i = 0; i < allBundles.Count; i++){
			Debug.LogError(allBundles[i].name);
		}
	}
}

public class BundleModel{
	public int id;
	public string fullPath;
	public string name;
}
