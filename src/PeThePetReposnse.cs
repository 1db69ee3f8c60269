/// <summary>
/// ServerResponse holding player data and a playDiffrence float value.
/// </summary>
public class PeThePetReposnse : ServerResponse
{
	public PlayerData playerData;
	public float playDiffrence;
}
