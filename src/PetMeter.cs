/*
 * Plain holder pairing a meter value with a nextUpdate number.
 */
using UnityEngine;

public class PetMeter {
	public float value;
	public float nextUpdate;
}
