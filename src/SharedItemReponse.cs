/*
 * ServerResponse with player data and a list of shared item ids.
 */
using System.Collections.Generic;

public class SharedItemReponse : ServerResponse
{
	public PlayerData playerData;
	public List<int> sharedItemId;
}
