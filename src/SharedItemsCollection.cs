/*
 * Keeps a runtime catalogue of shareable pet items and skins built from share_itemModel records,
 * loads each item's GameObjects lazily from _.assetBundle with a Resources fallback, and puts
 * chosen items onto a pet. AddSharedItems turns records into SharedItem or Skin entries in
 * allSharedItems, and lookups by unique ID, category, name or a rotating index all read that list.
 * An item's assets are resolved on its first getGameObject call, which rebuilds versions and sets
 * prefab. Placing an item goes through tryToSetItemOnPet, which updates either the current pet's
 * clothes or another pet's stored clothes and then saves them through _.endpoints.SaveClothes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SharedItemsCollection : MonoBehaviour
{
    private const string sharedItemPath = "Models/SharedItems/";
    private const string sharedISkinsTexturePath = "Models/Skins/Textures/";
    /// <summary>
    /// Island prefabs sit in a folder named after the prefab without "_prefab", so the name
    /// "tree_prefab" loads "Island/tree/tree_prefab" from Resources.
    /// </summary>
    private const string sharedItemPathIsland = "Island/";

    public GameObject testObject;
    /// <summary>
    /// Cursor shared by getItem() and setShareItemOnPet(). It only grows and is wrapped with modulo
    /// over allSharedItems.Count, so with 3 items the picks go 0, 1, 2, 0 and so on. An empty list
    /// makes the modulo throw.
    /// </summary>
    private int nextItemIndex;

    private static SharedItemsCollection _instance;

    [Serializable]
    public class SharedItem
    {
        public GameObject prefab;
        /// <summary>
        /// When versionConfirmation is true this holds one slot per name in animalsNames, in that
        /// order; otherwise it is empty. Slots can stay null until LoadVersionForPet fills them.
        /// </summary>
        public GameObject[] versions;
        public string name;
        public string parentName;
        public int uniqueID;
        public bool versionConfirmation;
        /// <summary>
        /// Set once LoadAssets has run so that later calls skip loading; nothing in this class
        /// resets it.
        /// </summary>
        public bool asstesLoaded;
        public string rarity;
        public List<Badge> badges;
        /// <summary>
        /// Defaults to Island; AddSharedItem overwrites it by parsing the record's type string.
        /// </summary>
        public UpgradeShop.PetUpgrades type = UpgradeShop.PetUpgrades.Island;
        public string iconName = string.Empty;
        public string petRequired = string.Empty;
        /// <summary>
        /// A Body item with this flag is built from the shared clothes prefab plus a material, not
        /// from versions.
        /// </summary>
        public bool isShirt = true;

        public UpgradeShop.PetUpgrades getType()
        {
            return type;
        }

        public string getName()
        {
            return prefab.name;
        }

        /// <summary>
        /// Shirts bypass versions entirely. Otherwise the pet's position in animalsNames picks the
        /// version, and an unknown pet gives -1, which falls back to prefab. Unlike getGameObject,
        /// this does not call LoadAssets.
        /// </summary>
        public GameObject getVersionForPet(string pet)
        {
            if (isShirt && type == UpgradeShop.PetUpgrades.Body)
            {
                return getShirtForPet(pet);
            }

            int petIndex = _.gameModel.content.animalsNames.IndexOf(pet);
            return GetGameObjectForPet(petIndex, pet);
        }

        /// <summary>
        /// Finds clothes_x00_&lt;pet&gt;, takes its body_x00_&lt;pet&gt; child and assigns it the
        /// material named by materialName, which defaults to the item's own name.
        /// </summary>
        public GameObject getShirtForPet(string pet, string materialName = "")
        {
            if (string.IsNullOrEmpty(materialName))
            {
                materialName = name;
            }
            GameObject clothesPrefab = _.assetBundle.LoadAsset<GameObject>("clothes_x00_" + pet);
            GameObject body = clothesPrefab.transform.FindChild("body_x00_" + pet).gameObject;
            body.GetComponent<Renderer>().material = _.assetBundle.LoadAsset<Material>(materialName);
            return body;
        }

        /// <summary>
        /// Loads a missing slot on demand, so one pet's version can be fetched without loading the
        /// rest. An index outside versions returns prefab.
        /// </summary>
        private GameObject GetGameObjectForPet(int index, string pet)
        {
            if (index != -1 && index < versions.Length)
            {
                if (versions[index] == null)
                {
                    LoadVersionForPet(index, pet);
                }
                return versions[index];
            }
            return prefab;
        }

        /// <summary>
        /// Calls LoadAssets first, so the first call does the loading. An index of -1 (the default)
        /// or one past the end returns prefab, which LoadVersions sets to the first version for
        /// versioned items.
        /// </summary>
        public GameObject getGameObject(int index = -1)
        {
            LoadAssets();

            if (index != -1 && index < versions.Length)
            {
                return versions[index];
            }
            return prefab;
        }

        /// <summary>
        /// Writes semicolon-separated fields: uniqueID, "-", prefab name, parent name or "-", the
        /// constant 1, type, and whether versions exist. For example, item 7 with prefab "hat",
        /// type Head and no versions gives "7;-;hat;-;1;Head;false".
        /// </summary>
        public override string ToString()
        {
            if (versions.Length == 0)
            {
                return uniqueID + ";-;" + prefab.name + ";-;1;" + type + ";false";
            }
            else
            {
                return uniqueID + ";-;" + prefab.name + ";" + prefab.transform.parent.name + ";1;" + type + ";true";
            }
        }

        /// <summary>
        /// parentName "-" marks a top-level asset. Any other value names a parent asset whose child
        /// is the item, loaded per pet or once. CreateVersionsArray runs first so that the loaders
        /// write into a fresh array of the right length.
        /// </summary>
        private void LoadAssets()
        {
            if (asstesLoaded)
            {
                return;
            }
            CreateVersionsArray();
            if (parentName != "-")
            {
                if (versionConfirmation)
                {
                    LoadVersions();
                }
                else
                {
                    LoadWithoutVersions();
                }
            }
            else
            {
                LoadWitoutParent();
            }

            asstesLoaded = true;
        }

        private void CreateVersionsArray()
        {
            if (versionConfirmation)
            {
                versions = new GameObject[_.gameModel.content.animalsNames.Count];
            }
            else
            {
                versions = new GameObject[0];
            }
        }

        /// <summary>
        /// Depends on versions having one slot per animal name. prefab becomes the first pet's
        /// version, and LoadVersionForPet uses versions[0] as the fallback for later pets.
        /// </summary>
        private void LoadVersions()
        {
            int i = 0;
            foreach (string animalsName in _.gameModel.content.animalsNames)
            {
                LoadVersionForPet(i, animalsName);

                i++;
            }
            prefab = versions[0];
        }

        /// <summary>
        /// Names are stored for the cat and turned into another pet's by replacing "_cat", so
        /// parent "hat_set_cat" for pet "dog" becomes "hat_set_dog". A pet whose parent or child is
        /// not found gets versions[0], which can still be null.
        /// </summary>
        private void LoadVersionForPet(int index, string pet)
        {
            GameObject parent = _.assetBundle.LoadAsset<GameObject>(parentName.Replace("_cat", "_" + pet));

            if (parent == null)
            {
                parent = Resources.Load<GameObject>(SharedItemsCollection.sharedItemPath + parentName.Replace("_cat", "_" + pet));
            }

            Transform child = null;

            if (parent != null)
            {
                child = parent.transform.FindChild(name.Replace("_cat", "_" + pet));
            }

            versions[index] = child != null ? child.gameObject : versions[0];
        }

        /// <summary>
        /// Asks the bundle for this pet's parent asset, passing true, and discards the result;
        /// versions is left untouched.
        /// </summary>
        public void PreloadVersionForPet(string pet)
        {
            _.assetBundle.LoadAsset<GameObject>(parentName.Replace("_cat", "_" + pet), true); 
        }

        /// <summary>
        /// Loads the parent once and takes its child named name as prefab. If neither the bundle
        /// nor Resources has the parent, prefab stays as it was.
        /// </summary>
        private void LoadWithoutVersions()
        {

            GameObject parent = _.assetBundle.LoadAsset<GameObject>(parentName);

            if (parent == null)
            {
                parent = Resources.Load<GameObject>(sharedItemPath + parentName);
            }

            if (parent == null)
            {
                return;
            }
            prefab = parent.transform.FindChild(name).gameObject;
        }

        /// <summary>
        /// Island items use a folder per item; other types load name directly under sharedItemPath.
        /// </summary>
        private void LoadWitoutParent()
        {
            if (type == UpgradeShop.PetUpgrades.Island)
            {
                prefab = _.assetBundle.LoadAsset<GameObject>(name);
                if (prefab == null)
                {
                    prefab = Resources.Load<GameObject>(sharedItemPathIsland + name.Replace("_prefab", string.Empty) + "/" + name);
                }
            }
            else
            {
                prefab = _.assetBundle.LoadAsset<GameObject>(name);
                if (prefab == null)
                {
                    prefab = Resources.Load(sharedItemPath + name) as GameObject;
                }
            }
        }

        /// <summary>
        /// A null list leaves badges as it was. Entries named "none" are dropped, so a list holding
        /// only "none" gives an empty list rather than null.
        /// </summary>
        public void SetUpBadges(List<share_itemModel.badge> badges)
        {
            if (badges == null)
            {
                return;
            }
            this.badges = new List<Badge>();
            foreach (share_itemModel.badge badge in badges)
            {
                if (badge.name == "none")
                {
                    continue;
                }
                this.badges.Add(new Badge(badge));
            }
        }

        /// <summary>
        /// An empty petRequired or "all" allows any pet; otherwise the name must match exactly,
        /// including case.
        /// </summary>
        public bool CheckPetRequired(string pet)
        {
            return string.IsNullOrEmpty(petRequired) || petRequired == "all" || pet.Equals(petRequired);
        }

        public class Badge
        {
            public string name;

            public Badge(share_itemModel.badge protoType)
            {
                name = protoType.name;
            }
        }
    }

    /// <summary>
    /// Skins carry a texture name; AddSkinAsItem sets no name, parentName or versions for them.
    /// </summary>
    public class Skin : SharedItem
    {
        public string mainSkinTexture;

        /// <summary>
        /// Tries the bundle, then Resources under sharedISkinsTexturePath, and returns null when
        /// neither has the texture.
        /// </summary>
        public Texture getMainSkinTexture()
        {
            Texture texture = _.assetBundle.LoadAsset<Texture>(mainSkinTexture);
            if (texture == null)
            {
                texture = Resources.Load<Texture>(SharedItemsCollection.sharedISkinsTexturePath + mainSkinTexture);
            }
            return texture;
        }

        /// <summary>
        /// The eye texture name is the main texture name plus "_eyes", looked up the same two ways.
        /// </summary>
        public Texture getEyeSkinTexture()
        {
            Texture texture = _.assetBundle.LoadAsset<Texture>(mainSkinTexture + "_eyes");
            if (texture == null)
            {
                texture = Resources.Load<Texture>(SharedItemsCollection.sharedISkinsTexturePath + mainSkinTexture  + "_eyes");
            }
            return texture;
        }
    }

    /// <summary>
    /// Finds the scene object named "SharedItems" on first use and caches its component. Unity's
    /// null check also triggers a new search once the cached component is destroyed.
    /// </summary>
    public static SharedItemsCollection Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("SharedItems").GetComponent<SharedItemsCollection>();
            }
            return _instance;
        }
    }

    public List<SharedItem> allSharedItems;

    public void AddSharedItems(List<share_itemModel> model)
    {
        for (int i = 0; i < model.Count; i++)
        {
            AddSharedItem(model[i]);
        }
    }

    /// <summary>
    /// Skins take a separate path that skips versions, names and badges.
    /// </summary>
    public void AddSharedItem(share_itemModel shareItem)
    {
        if (
            UpgradeShop.PetUpgrades.Skin.fromString(shareItem.type) == UpgradeShop.PetUpgrades.Skin)
        {
            AddSkinAsItem(shareItem);
            return;
        }
        SharedItem item = new SharedItem();
        item.uniqueID = shareItem.unique_id;
        // Compares the lowered string with "true", so "TRUE" and "True" both count. LoadAssets
        // later rebuilds this array anyway.
        item.versions = shareItem.versions.ToLower() == "true" ? new GameObject[_.gameModel.content.animalsNames.Count] : new GameObject[0];
        item.type = item.type.fromString(shareItem.type);
        item.name = shareItem.prefabName;
        item.parentName = shareItem.prefabParent;
        item.iconName = shareItem.iconname;
        item.versionConfirmation = shareItem.versions.ToLower() == "true";
        item.rarity = shareItem.rarity;
        item.SetUpBadges(shareItem.badges);
        // Only a missing value or the exact text "FALSE" turns the flag off; any other text,
        // "false" included, leaves it on.
        item.isShirt = string.IsNullOrEmpty(shareItem.is_shirt) || shareItem.is_shirt.Equals("FALSE") ? false : true;
        allSharedItems.Add(item);
    }

    public void AddSkinAsItem(share_itemModel shareItem)
    {
        Skin skin = new Skin();
        skin.type = UpgradeShop.PetUpgrades.Skin;
        skin.rarity = shareItem.rarity;
        skin.uniqueID = shareItem.unique_id;
        skin.iconName = shareItem.iconname;
        skin.mainSkinTexture = shareItem.main_texture;
        skin.petRequired = shareItem.limited_to;
        allSharedItems.Add(skin);
    }

    public GameObject getItem()
    {
        // Hands out items round-robin, loading each one's assets the first time it comes up.
        GameObject prefab = allSharedItems[nextItemIndex % allSharedItems.Count].getGameObject();
        nextItemIndex++;
        return prefab;
    }

    public SharedItem getItemByUniqueID(int uniqueID)
    {
        // Returns the first entry with that ID, or null when none has it.
        return allSharedItems.Find(x => x.uniqueID == uniqueID);
    }

    /// <summary>
    /// The pet whose item levels count when a pet has none of its own.
    /// </summary>
    public static string defaultPetName = "cat";

    public UpgradeShop.PetUpgrades getitemKind(int uniqueId)
    {
        SharedItem item = getItemByUniqueID(uniqueId);
        // Unknown IDs give None instead of throwing.
        return item != null ? item.type : UpgradeShop.PetUpgrades.None;
    }

    public List<SharedItem.Badge> getitemsBadgees(int uniqueId)
    {
        SharedItem item = getItemByUniqueID(uniqueId);
        return item != null ? item.badges : null;
    }

    public string getitemRarity(int uniqueId)
    {
        SharedItem item = getItemByUniqueID(uniqueId);
        // Two fallbacks apply: an unknown ID gives "common", and a known item with an empty rarity
        // gives "pretty".
        return item != null ? string.IsNullOrEmpty(item.rarity) ? "pretty" : item.rarity : "common";
    }

    public SharedItem[] getAllItemsByCategoryThatPLayerHave(UpgradeShop.PetUpgrades category, PlayerData player)
    {
        // Ownership is checked with the ID, as a string, used as a key in player.sharedItems.
        return allSharedItems.FindAll(x => x.getType() == category && player.sharedItems.ContainsKey(x.uniqueID.ToString())).ToArray();
    }

    public SharedItem[] getAllItemsByCategory(UpgradeShop.PetUpgrades category)
    {
        return allSharedItems.FindAll(x => x.getType() == category).ToArray();
    }

    public GameObject getItem(string nameOfItem)
    {
        // Entries whose prefab is not loaded yet are passed over. Find returns null when no name
        // matches, and then getGameObject throws.
        return allSharedItems.Find(x => x.prefab != null && x.getName() == nameOfItem).getGameObject();
    }

    private GameObject getItem(int indexOfItem)
    {
        // Returns null when the index is at or past the end of the list.
        if (allSharedItems.Count > indexOfItem)
        {
            return allSharedItems[indexOfItem].getGameObject();
        }
        return null;
    }

    public UpgradeShop.PetUpgrades getItemType(int index)
    {
        if (allSharedItems.Count > index)
        {
            return allSharedItems[index].getType();
        }
        // An index at or past the end reports Head.
        return UpgradeShop.PetUpgrades.Head;
        
    }

    public void setShareItemOnPet()
    {
        // Uses the same cursor as getItem(), so the two methods advance one shared sequence. The
        // target is always the player's current pet.
        SharedItem item = allSharedItems[nextItemIndex % allSharedItems.Count];
        nextItemIndex++;

        tryToSetItemOnPet(item.getGameObject(), item.getType(), _.petInstance.GetComponent<PetInfo>(), item.uniqueID, _.player.playerData.pet);
    }

    public void setShareItemOnPet(int uniqueId, string pet)
    {
        // Uses the pet-specific version; an unknown ID does nothing.
        SharedItem item = getItemByUniqueID(uniqueId);

        if (item != null)
        {
            tryToSetItemOnPet(item.getVersionForPet(pet), item.getType(), _.petInstance.GetComponent<PetInfo>(), item.uniqueID, pet);
        }
    }

    public void tryToSetItemOnPet(GameObject item, UpgradeShop.PetUpgrades itemType, PetInfo petInfo, int itemID, string pet)
    {
        // Routing compares pet with the player's current pet. A match updates CurrentClothes; any
        // other pet updates its own entry in playerData.clothes.
        if (pet == _.player.playerData.pet)
        {
            setOnCurrentPet(item, itemType, petInfo, itemID);
        }
        else
        {
            setOnHistoricPet(item, itemType, petInfo, itemID, pet);
        }
    }

    private void setOnHistoricPet(GameObject item, UpgradeShop.PetUpgrades itemType, PetInfo petInfo, int itemID, string pet)
    {
        // Equips the item by ID on petInfo and records it in that pet's clothes entry. A type
        // other than the five listed skips both steps but still triggers the save.
        switch (itemType)
        {
            case UpgradeShop.PetUpgrades.Head:
                petInfo.SetHead(itemID);
                _.player.playerData.clothes[pet].head = itemID;
                break;
            case UpgradeShop.PetUpgrades.Body:
                petInfo.SetBody(itemID);
                _.player.playerData.clothes[pet].body = itemID;
                break;
            case UpgradeShop.PetUpgrades.Legs:
                petInfo.SetLegs(itemID);
                _.player.playerData.clothes[pet].legs = itemID;
                break;
            case UpgradeShop.PetUpgrades.Thingy:
                petInfo.SetThingy(itemID);
                _.player.playerData.clothes[pet].thingy = itemID;
                break;
            case UpgradeShop.PetUpgrades.Island:
                petInfo.SetMiniGameIsland(itemID);
                _.player.playerData.clothes[pet].island = itemID;
                break;
            
        }
        // Sends all six slots of the pet's entry, not just the changed one, and passes the
        // playerData returned to the callback on to _.UpdatePlayerData.
        _.endpoints.SaveClothes(pet, _.player.playerData.clothes[pet].head, _.player.playerData.clothes[pet].body, _.player.playerData.clothes[pet].legs, _.player.playerData.clothes[pet].thingy, _.player.playerData.clothes[pet].island, _.player.playerData.clothes[pet].skin, (playerData) =>
        {
            _.UpdatePlayerData(playerData);
        });
    }

    private void setOnCurrentPet(GameObject item, UpgradeShop.PetUpgrades itemType, PetInfo petInfo, int itemID)
    {
        switch (itemType)
        {
            // For head, body and legs, SetClothes gets the item ID in the matching position and -1
            // in the other two.
            case UpgradeShop.PetUpgrades.Head:
                petInfo.SetClothes(itemID, -1, -1, null);
                _.player.CurrentClothes.head = itemID;
                break;
            case UpgradeShop.PetUpgrades.Body:
                petInfo.SetClothes(-1, itemID, -1, null);
                _.player.CurrentClothes.body = itemID;
                break;
            case UpgradeShop.PetUpgrades.Legs:
                petInfo.SetClothes(-1, -1, itemID, null);
                _.player.CurrentClothes.legs = itemID;
                break;
            case UpgradeShop.PetUpgrades.Thingy:
                petInfo.SetThingy(itemID);
                _.player.CurrentClothes.thingy = itemID;
                break;
            case UpgradeShop.PetUpgrades.Island:
                petInfo.SetMiniGameIsland(itemID);
                _.player.CurrentClothes.island = itemID;
                break;
        }
        // Saves the whole CurrentClothes set under the current pet's name.
        _.endpoints.SaveClothes(_.player.playerData.pet, _.player.CurrentClothes.head, _.player.CurrentClothes.body, _.player.CurrentClothes.legs, _.player.CurrentClothes.thingy, _.player.CurrentClothes.island, _.player.CurrentClothes.skin, (playerData) =>
        {
            _.UpdatePlayerData(playerData);
        }); 
    }

    public void RescaleParticles(GameObject obj, float scaleFactor)
    {
        // Covers every active ParticleSystem on obj and its children. Sizes multiply, so a factor
        // of 2 turns 0.5 into 1, and repeated calls compound.
        foreach (ParticleSystem system in obj.GetComponentsInChildren<ParticleSystem>())
        {
            system.startSize = system.startSize * scaleFactor;
        }
    }
}
