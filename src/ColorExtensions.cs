/*
 * Returns a copy of a color with only alpha changed.
 */
using UnityEngine;

public static class ColorExtensions {
	public static Color getWithAlpha(this Color c, float a){
		return new Color(c.r, c.g, c.b, a);
	}
}
