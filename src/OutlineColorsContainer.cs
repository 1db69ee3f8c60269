/*
 * Holds text styling values set in the inspector; both sizes start at -1.
 */
using UnityEngine;

public class OutlineColorsContainer : MonoBehaviour 
{
    public Color topColor;
    public Color bottomColor;
    public Color shadowColor;
    public Color outlineColor;
    public Vector3 shadowPosition;
    public int sizeOfFont = -1;
    public int lineSpacing = -1;
}
