using UnityEngine;
using Chui;

/// <summary>
/// One badge on a card: its icon and its name. Set(null, "") clears the slot, hiding both.
/// </summary>
public class BadgeItem : MonoBehaviour
{
	public GameObject badgeIcon;
	public GameObject badgeName;

	public void Set(Texture icon, string name)
	{
		bool empty = icon == null && string.IsNullOrEmpty(name);
		badgeIcon.SetActive(!empty && icon != null);
		badgeName.SetActive(!empty);
		if (icon != null)
		{
			QuadContent quad = badgeIcon.GetComponent<QuadContent>();
			Renderer renderer = badgeIcon.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.material.mainTexture = icon;
				if (quad != null)
				{
					quad.material = renderer.material;
					quad.Revalidate();
				}
			}
		}
		TextContent label = badgeName.GetComponent<TextContent>();
		if (label != null)
			label.text = name ?? string.Empty;
	}
}
