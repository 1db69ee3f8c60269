/// <summary>
/// Spin result: an action, player data, contest pairs, a tutorial flag, and sc, food and energy
/// differences.
/// </summary>
public class SpinResponse : ServerResponse
{
	public string action;
	public PlayerData playerData;
	public BeautyContestResponse contestants;
	public bool startBcTutorial;
	public int scDiffrence;
	public float foodDiffrence;
	public float energyDiffrence;
}
