using UnityEngine;

/// <summary>
/// Badge name to badge icon: the asset bundle first, then Resources, as UpgradesImageContainer
/// loads item icons (missing art comes back as the loaders' blank placeholder).
/// </summary>
public static class BadgesItemContainer
{
	private static string pathToBadgeIcons = "UI/Common/Materials/Badges/";

	public static Texture getBadgeTexture(string badgeName)
	{
		string textureName = "badge_" + badgeName;
		Texture texture = _.assetBundle.LoadAsset<Texture>(textureName, false);
		if (texture == null)
			texture = Resources.Load<Texture>(pathToBadgeIcons + textureName);
		return texture;
	}
}
