/*
 * Displays one purchasable pack in the currency shop, with its amount, price and icon, and a click
 * that either starts a purchase or only closes the shop.
 */
using UnityEngine;

public class ShopPackItem : MonoBehaviour
{
	public Button button;
	public Chui.QuadContent icon;
	public PetTextContent value;

	public Texture[] energyTextures;
	public Texture[] softCurrencyTextures;

	package logicRepresentation;
	SoftCurrencyShop logicParent;

	public bool disableTransactions = false;

    public string openingMethod = "none";

	// Use this for initialization
	public void Start ()
	{
		
	}

	public void Init (package package, SoftCurrencyShop shop, string openingMethod)
	{
        this.logicParent = shop;
        this.logicRepresentation = package;
	    this.openingMethod = openingMethod;
        //Logic
		value.text = this.logicRepresentation.getAmountString();
        //Logic
		button.text = this.logicRepresentation.getStringPrice();
		button.Refresh();
		// Type compares upper-cased; SC packs take soft currency icons and any other type takes
		// energy icons. Index is treated as 1-based and wraps, so with four textures index 5 maps
		// to texture 0.
		if (logicRepresentation.type.ToUpper() == "SC")
		{
			SetTexture(softCurrencyTextures[(package.index - 1) % softCurrencyTextures.Length]);
			SetPackageClick();
		}
		else
		{
			SetTexture(energyTextures[(package.index - 1) % energyTextures.Length]);
			SetPackageClick();
		}

	}

	void SetPackageClick()
	{


		button.SetClickListener ((Chui.TouchInfo ti) => {
            // With transactions disabled a click only closes the shop; otherwise input is blocked
            // behind a throbber before the purchase starts, tagged with openingMethod.
            if (!disableTransactions)
            {
                _.windowManager.CreateThrobberAndBlockInput();
                var trans = new BuyTransaction(logicRepresentation);
                trans.startTransaction(openingMethod);
                logicParent.CloseMe();
            }
            else
            {
                logicParent.CloseMe();
            }
        });


	}




	void SetTexture (Texture textureToSet)
	{
        icon.GetComponent<Renderer>().material.mainTexture = textureToSet;
        icon.GetComponent<Chui.QuadContent>().material = icon.GetComponent<Renderer>().material;
	}
}
