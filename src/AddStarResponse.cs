/// <summary>
/// Response shape whose only field is a PlayerData value, sent back for adding a star.
/// </summary>
public class AddStarResponse
{
	public PlayerData playerData;
}
