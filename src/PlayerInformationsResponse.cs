/*
 * Defines PlayerInfo (name, id) and PlayersResponse, a list of them.
 */
using System.Collections.Generic;

public class PlayerInfo
{
	public string name;
	public int id;
}

public class PlayersResponse
{
	public List<PlayerInfo> players;
}
