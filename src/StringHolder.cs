/*
 * Component holding one editable string field, alfa, empty by default.
 */
using UnityEngine;


public class StringHolder : MonoBehaviour
{
	public string alfa = string.Empty;
}
