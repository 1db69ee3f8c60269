/*
 * Holds references to an upgrade slot's icon, price label and bought marker.
 */
using UnityEngine;

public class UpgradeItemContainer : MonoBehaviour {
	public GameObject Icon;
	public GameObject Label;
	public GameObject boughtSymbol;
}
