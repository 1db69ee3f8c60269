/// <summary>
/// Purchase result holding the number of cards bought and player data.
/// </summary>
public class BuyShopCardResponse
{
	public int cardsBought;
	public PlayerData playerData;
}
