/*
 * Holds gift configuration keyed by gift type: each type has per-level entries with price, energy
 * and sc ranges, and shared item rules. Every lookup goes through gift_type. GetGift copies the
 * parent type's prefab and title, plus the id, onto the matching level before returning it. The
 * icon name builds a Resources texture path.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftsModel
{
	[System.Serializable]
	public class Range
	{
		public int min;
		public int max;
	}

	[System.Serializable]
	public class SharedItems
	{
		public int unique_items;
		public int items_count;

		public Dictionary<string, int> minimal_amounts;
	}

	[System.Serializable]
	public class GiftLevel
	{
		public string title;
		public string prefab;
		public string icon_name;

		public List<Gift> levels;
	}

	[System.Serializable]
	public class Gift
	{
		public int lvl;
		public string id;
		public string title;
		public string prefab;
		public int price;

		public Range energy;
		public Range sc;
		public SharedItems shared_items;
	}

	public List<string> order;

	public package gold_gift_package;

	public Dictionary<string, GiftLevel> gift_type;

	public Dictionary<string, string> lockits;

	//Get gift from the gift_type data.
	public Gift GetPremiumGift(int level)
	{
		// The premium type key comes from the game settings' package unique_id, not from this
		// model's gold_gift_package field.
		return GetGift(_.gameModel.settings.gold_gift_package.unique_id, level);
	}
	//Get gift from the gift_type data.
	public Gift GetScGift(int level)
	{
		return GetGift("sc_gift", level);
	}

	//Get gift from the gift_type data.
	public Gift GetGift(string id, int level)
	{
		// An unknown id throws KeyNotFoundException, and a missing level returns null. The matched
		// entry is changed in place, so the copied fields stay on the shared instance.
		var gl = gift_type[id];

		for(int i = 0; i < gl.levels.Count; i++)
		{
			if(gl.levels[i].lvl == level)
			{
				gl.levels[i].prefab = gl.prefab;
				gl.levels[i].title = gl.title;
				gl.levels[i].id = id;

				return gl.levels[i];
			}
		}

		return null;
	}

	//Return prefab id.
	public string GetGiftPrefabId(string giftId)
	{
		GiftLevel gl = gift_type[giftId];

		return gl.prefab;
	}

	public string GetGiftIcon(string id)
	{
		GiftLevel gl = gift_type[id];
		return gl.icon_name;
	}

	//return texture, used for gift icon
	public Texture GetGiftTexture(string id)
	{
		return Resources.Load<Texture>(string.Format("UI/GiftShop/materials/{0}", GetGiftIcon(id)));
	}
}
