/// <summary>
/// Account-link result: a reload flag, an auth id and player data.
/// </summary>
public class ConnectAccountResponse
{
	public bool reload;
	public string authId;
	public PlayerData playerData;
}
