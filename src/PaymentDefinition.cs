/// <summary>
/// Payment definition holding a product id, a type and an amount.
/// </summary>
public class PaymentDefinition
{
	public string productId;
	public string type;
	public int amount;
}
