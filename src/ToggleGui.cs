/*
 * Clicking this object's Button flips each listed GameObject between active and inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleGui : MonoBehaviour {
	public List<GameObject> gui;
	
	void Start () {
		GetComponent<Button>().SetClickListener(
			(Chui.TouchInfo ti) => {
				foreach(var o in gui) {
					o.SetActive(!o.activeSelf);
				}
			}
		);
	}
	
	void Update () {
	}
}
