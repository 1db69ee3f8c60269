using UnityEngine;

/// <summary>
/// Holds an icon and a label; it has no behaviour of its own.
/// </summary>
public class CardContainer : MonoBehaviour {
    public GameObject icon;
    public PetTextContent label;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
