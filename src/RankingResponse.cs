/*
 * Rankings as standard, friends and near lists of RankingPlayer, a single me entry and a time
 * string; every RankingPlayer field except clothes is text.
 */
using System.Collections.Generic;

public class RankingResponse
{
	public List<RankingPlayer> standardRanking;
	public List<RankingPlayer> friendsRanking;
	public List<RankingPlayer> near;
	public RankingPlayer me;
	public string time;
}

public class RankingPlayer{
	public string id;
	public string points;
	public string timestamp;
	public string facebookId;
	public string name;
	public string rank;
	public string pet;
	public ClothesModel clothes;
	
}
