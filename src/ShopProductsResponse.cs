/*
 * Holds a single list of PurchaseManager.Product entries.
 */
using System.Collections.Generic;

public class ShopProductsResponse
{
	public List<PurchaseManager.Product> products;
}
