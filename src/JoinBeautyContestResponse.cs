/// <summary>
/// Join result: contest id, joined flag, seconds left and player data.
/// </summary>
public class JoinBeautyContestResponse
{
	public int contestId;
	public bool joined;
	public int secondsLeft;
	public PlayerData playerData;
}
