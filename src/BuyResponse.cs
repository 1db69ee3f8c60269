/// <summary>
/// Purchase result holding player data, a success flag and an error message.
/// </summary>
public class BuyResponse
{
	public PlayerData playerData;
	public bool success;
	public string error_msg;
}
