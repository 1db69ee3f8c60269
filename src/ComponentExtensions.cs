using UnityEngine;
using System.Reflection;

public static class ComponentExtensions{
	/// <summary>
	/// Copies the declared properties and fields of other onto comp and returns comp, or null if
	/// the runtime types differ.
	/// </summary>
	public static T GetCopyOf<T>(this Component comp, T other) where T : Component
	{
		System.Type type = comp.GetType();
		if (type != other.GetType()) return null; // type mis-match
		// DeclaredOnly skips members inherited from base classes, so only the concrete type's own
		// state is copied.
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
		PropertyInfo[] pinfos = type.GetProperties(flags);
		foreach (var pinfo in pinfos) {
			if (pinfo.CanWrite) {
				try {
					pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
				}
				catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
			}
		}
		FieldInfo[] finfos = type.GetFields(flags);
		foreach (var finfo in finfos) {
			// Fields are copied without a try, so a failing field throws out of the method.
			finfo.SetValue(comp, finfo.GetValue(other));
		}
		return comp as T;
	}
}
