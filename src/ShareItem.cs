/*
 * Plain data holders for shareable items and a list of them. Each share_itemModel keeps an item's
 * asset bundle, prefab, icon and texture names, its probability and rarity, and its badges.
 * ShareItemsModel wraps the list of these items in share_items.
 */
using System.Collections.Generic;
using UnityEngine;

public class share_itemModel {
	public int                      unique_id;
	public string asset_bundle;
	public string                   prefabName;
	public string prefabParent;
	public int                      probability;
	public string                    type;
	public string                   versions;
	public string iconname;

    public class badge {
        public string name;
    }

    /// <summary>
    /// Each badge carries only a name.
    /// </summary>
    public List<badge> badges;

    public string rarity;

    public string main_texture;
    public string eyes_texture;

    public string limited_to;
    public string is_shirt;

    public share_itemModel()
	{

	}

}

public class ShareItemsModel{
    public List<share_itemModel> share_items;

    public ShareItemsModel() {

    }

    public void FillRealThing() {

    }
}
