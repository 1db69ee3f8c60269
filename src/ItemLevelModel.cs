//Klasa do przechowywania 
//poziomów ulepszeń w zależnoœci od rzadkoœci skina
using System.Collections.Generic;
using UnityEngine;

public class ItemLevelModel {

	/// <summary>
	/// Keyed by rarity name; each rarity maps level numbers, stored as strings, to the values for
	/// that level.
	/// </summary>
	public Dictionary<string,rarity> rarityLevels;

	public ItemLevelModel()
	{

	}

	/// <summary>
	/// Indexes with no checks, so callers confirm the key first with checkIfExist; an unknown
	/// rarity or level throws KeyNotFoundException.
	/// </summary>
	private level getLvl(string rarity, int level){
		return rarityLevels[rarity].levelArray[level.ToString()];
	}

	public bool checkIfExist(string rarity, int level){
		return rarityLevels.ContainsKey(rarity) && rarityLevels[rarity].checkKey(level);
	}

	/// <summary>
	/// Returns -1 for an unknown rarity or level, while getWashCost and getGPBonus return 0 in that
	/// case.
	/// </summary>
	public int getCardsNeeded(string rarity, int level){
		if(checkIfExist(rarity,level))
			return getLvl(rarity,level).cardsNeeded;
		return -1;
	}

	/// <summary>
	/// Uses the same test as checkIfExist: a level-up counts as possible only when an entry exists
	/// for this rarity and level.
	/// </summary>
	public bool canBeLevelUp(string rarity, int level){

		return checkIfExist(rarity, level);
	}

	public int getCostNeeded(string rarity, int level){
		if(checkIfExist(rarity,level))
			return getLvl(rarity,level).cost;
		return -1;
	}
	
	public int getWashCost(string rarity, int level){
		if(checkIfExist(rarity,level))
			return getLvl(rarity,level).washing_cost;
		return 0;
	}
	
	public int getGPBonus(string rarity, int level){
		if(checkIfExist(rarity,level))
			return getLvl(rarity,level).gp_bonus;
		return 0;
	}

	/// <summary>
	/// Loads the style named for the rarity; if the rarity is unknown or the asset does not load,
	/// common_rarity is loaded instead.
	/// </summary>
	public OutlineColorsContainer getFontStyleForRarity(string rarity)
	{
		OutlineColorsContainer outlineColors = null;
		if (rarityLevels.ContainsKey(rarity))
		{
			outlineColors = Resources.Load<OutlineColorsContainer>("UI/Fonts/Styles/" + rarityLevels[rarity].fontStyle);
		}
		return outlineColors != null ? outlineColors : Resources.Load<OutlineColorsContainer>("UI/Fonts/Styles/common_rarity");
	}

	public class rarity{
		public Dictionary<string,level> levelArray;
		public string fontStyle;
		/// <summary>
		/// The int becomes a string so it matches the string keys of levelArray.
		/// </summary>
		public bool checkKey(int key){
			return levelArray.ContainsKey(key.ToString());
		}
	}

	public class level{
		public int cardsNeeded;
		public int cost;
		public int washing_cost;
		public int gp_bonus;
	}
}
