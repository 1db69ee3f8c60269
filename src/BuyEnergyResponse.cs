/// <summary>
/// Response shape whose only field is PlayerData, for buying energy.
/// </summary>
public class BuyEnergyResponse
{
	public PlayerData playerData;
}
