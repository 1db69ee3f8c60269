/// <summary>
/// Tutorial contest result holding seconds left and player data.
/// </summary>
public class TutorialContestResponse
{
	public int secondsLeft;
	public PlayerData playerData;
}
