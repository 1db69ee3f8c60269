/*
 * Groups the global and wheel settings, the package and wheel-part lists, and a shop pack manager
 * that each instance creates for itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsModel {

    public GlobalSettingsModel global_settings;
    public WheelSettingsModel wheel_settings;
    public List<package> packages;
    public List<WheelPart> wheel_parts;
	public ShopPackManager shop_packs = new ShopPackManager();

    /// <summary>
    /// Returns the first package whose type is exactly "gift", or null if there is none; packages
    /// must not be null.
    /// </summary>
    public package gold_gift_package
    {
        get
        {
            foreach (package package in packages)
            {
                if (package.type == "gift")
                {
                    return package;
                }
            }
            return null;
        }
    }

    public class WheelSettingsModel
    {
        public int max_spin_number;
        public float replenish_time_spin;
        public int replenish_amount_spin;
    }

    public class WheelPart
    {
        public int wheel_part_id;
        public string action_id;
        public float probability;
        public int action_value;
    }

}
