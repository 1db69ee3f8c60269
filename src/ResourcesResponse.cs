/// <summary>
/// Response shape whose only field is a PlayerData value.
/// </summary>
public class ResourcesResponse
{
	public PlayerData playerData;
}
