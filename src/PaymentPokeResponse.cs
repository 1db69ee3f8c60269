/*
 * Player data, a list of product strings and a watched-commercials count.
 */
using System.Collections.Generic;

public class PaymentPokeResponse
{
	public PlayerData playerData;
	public List<string> products;
	public int watchedCommercials;
}
