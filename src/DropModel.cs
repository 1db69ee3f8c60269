/*
 * Serializable record that pairs an id with a percent and a minutes value.
 */
using UnityEngine;
using System;

[Serializable]
public class DropModel
{
	public string id;
	public float percent;
	public float minutes;
}
