/*
 * Holds the pack list, read lazily from game settings on first access, and splits it by type into
 * soft currency and energy lists sorted by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPackManager
{
    List<package> _packs;

    public List<package> packs
    {
        get {
            if (_packs == null)
            {
                _packs = _.gameModel.settings.packages;
            }
            return _packs;
        }
    }

    /// <summary>
    /// Replaces the list with four SC and four energy packs at indices 1 to 4; _packs is then
    /// non-null, so settings are no longer read.
    /// </summary>
    public void FillWithFakes()
    {
        _packs = new List<package>();
        _packs.Add(new package(1, 10000, "SC"));
        _packs.Add(new package(2, 100000, "SC"));
        _packs.Add(new package(3, 1000000, "SC"));
        _packs.Add(new package(4, 10000000, "SC"));
        _packs.Add(new package(1, 5, "energy"));
        _packs.Add(new package(2, 8, "energy"));
        _packs.Add(new package(3, 13, "energy"));
        _packs.Add(new package(4, 21, "energy"));
    }


    public List<package> getSoftCurrencyPacks()
    {
        // FindAll returns a new list, so sorting it leaves packs in its own order.
        var list = packs.FindAll(x => x.type.ToUpper() == "SC");
        list.Sort((x,y) => x.index.CompareTo(y.index));
        return list;
    }

    public List<package> getEnergyPacks()
    {
        var list = packs.FindAll(x => x.type.ToUpper() == "ENERGY");
        list.Sort((x,y) => x.index.CompareTo(y.index));
        return list;
    }
}
