/// <summary>
/// Friend result holding player data and an isFriend flag.
/// </summary>
public class FriendResponse
{
	public PlayerData playerData;
	public bool isFriend;
}
