/// <summary>
/// Energy state: a from and to value, next update time, player data.
/// </summary>
public class EnergyResponse
{
	public float from;
	public float to;
	public int nextUpdate;
	public PlayerData playerData;
}
