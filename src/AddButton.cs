/*
 * Hooks a button so a click shows the gift shop, reusing an already opened shop window instead of
 * opening a second one.
 */
using UnityEngine;
using Chui;

public class AddButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    gameObject.GetComponent<Button>().SetClickListener((TouchInfo ti) =>
	    {
	        GameObject shop = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.giftShop);
            bool wasAlreadyOpened = true;
	        if (!shop)
	        {
                shop = _.windowManager.OpenWindow(_.WindowsCatalogue.giftShop);
	            wasAlreadyOpened = false;
	        }
	        // The flag passed to ShowShop lets the shop tell a fresh open from a reused window.
	        shop.GetComponent<GiftShop>().openingMethod = "mainAddButton";
	        shop.GetComponent<GiftShop>().ShowShop(wasAlreadyOpened);	        
	    });
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
