/// <summary>
/// Response shape whose only field is PlayerData, for charging sc.
/// </summary>
public class ChargeSCResponse
{
	public PlayerData playerData;
}
