/*
 * Tracks five upgrade levels for one pet, all starting at 0, and derives a maxed flag and a total
 * from them.
 */
using UnityEngine;

public class UpgradesModel {

	public int headLevel;
	public int bodyLevel;
	public int legsLevel;
	public int thingyLevel;
	public int islandLevel;

    public UpgradesModel()
    {
        headLevel = 0;
        bodyLevel = 0;
        legsLevel = 0;
        thingyLevel = 0;
        islandLevel = 0;
    }

    public bool isMaxed
    {
		get {
			// True only when each of the five levels is at least 5.
			return (headLevel >= 5 && bodyLevel >= 5 && legsLevel >= 5 && thingyLevel >= 5 && islandLevel >= 5);
		}
	}

	public override string ToString(){
		return string.Format("[UpgradesModel: isMaxed={0}:head{1}: :body{2}: :legs{3}: :thingy{4}: :island{5}:]", isMaxed, headLevel, bodyLevel, legsLevel, thingyLevel, islandLevel);
	}
	
	/// <summary>
	/// Sum of all five levels, so 5 on each gives 25.
	/// </summary>
	public int GetSum(){
		return headLevel + bodyLevel + legsLevel + thingyLevel + islandLevel;
	}
}
