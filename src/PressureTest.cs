using UnityEngine;
using Chui;

public class PressureTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Logs touch pressure on every move event while a finger drags across this object.
		Util.GetEventHandlers(gameObject).onTouchMoved.Add((Chui.TouchInfo ti) => {
			Debug.Log("Pressure: " + ti.pressure.ToString());
			return true;
		});
	}
	
	// Update is called once per frame
	void Update () { 
	}
}
