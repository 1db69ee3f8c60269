/*
 * Defines the purchasable package model and the shop window listing packs in a coin tab and an
 * energy tab. A package looks up its store product lazily by unique_id, picks its shown amount by
 * player level and takes its price from that product. On Start the shop builds one ShopPackItem
 * per pack with a store product, lays out each tab and shows initialTab.
 */
using Chui;
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class package
{
	public string unique_id;
	public string type;
	public List<Amount> amounts;
	public int index;
    public string title;
	public string gplay_id;
	public string ios_id;
    public string itunesId;

    PurchaseManager.Product _realProduct;
    
    public package()
    {
        
    }

    /// <summary>
    /// Builds a pack with one amount valid at every level.
    /// </summary>
    public package(int index, int amount, string type)
    {
        this.index = index;
        amounts = new List<Amount>();
        amounts.Add(new Amount(){ level = "all", quantity = amount});
        this.type = type;
    }

    public PurchaseManager.Product realProduct
    {
        get
        {
            // A null lookup result is not cached, so each access retries until a product is
            // returned.
            if (_realProduct == null)
            {
                _realProduct = _.purchaseManager.GetProductInformation(unique_id);
            }
            return _realProduct;
        }
    }

    public string getAmountString()
	{
		int playerLevel = _.player.Level;
		foreach (Amount amount in amounts)
		{
            // The first matching entry wins, either all or a level string that parses to the
            // player's level; entries 3 and all at level 5 yield the all quantity. A level that is
            // neither all nor numeric makes int.Parse throw.
            if (amount.level == "all" || int.Parse(amount.level) == playerLevel)
			{
                return _.lockit.Get("number", _.language, amount.quantity);
			}
		}
        return  _.lockit.Get("number", _.language, 0);
	}

	public string getStringPrice ()
	{
        // The store price comes first; without a product, index 1 to 4 maps to a fixed fallback
        // string and any other index to 0.00$.
        if (realProduct != null)
        {
            return realProduct.price;
        }

        string res = "0.00$";
	    switch (index)
		{
			case 1:
				return "0.99$";
			case 2:
				return "4.99$";
			case 3:
				return "9.99$";
			case 4:
				return "19.99$";
		}
		return res;
	}

	public class Amount
	{
		public string level;
		public int quantity;
	}

}

public class SoftCurrencyShop : MonoBehaviour
{
	public Button backButton;
	bool wasCloseOverrriden = false;

	List<package> energyPacks;
	List<package> softCurrencyPacks;

	List<ShopPackItem> softPackItems;

	public GameObject packPrefab;

	public GameObject softCurrencyContent;
	public GameObject energyContent;

	public GameObject coinTabButton;
	public GameObject energyTabButton;
	
	public GameObject coinTabOn;
	public GameObject coinTabOff;
	
	public GameObject energyTabOn;
	public GameObject energyTabOff;

    private string _openingMethod;

    public Pack[] packs;

    public string openingMethod
    {
        get
        {
            return _openingMethod;
        }
        set
        {
            _openingMethod = value;
            InformAboutOpeningMethod(value);

        }
    }

	// Use this for initialization
	void Start ()
	{
		// Skipped if SetQuitButtonAction ran first, so its custom back handler is not replaced.
		if (!wasCloseOverrriden)
		{
			backButton.SetClickListener ((Chui.TouchInfo ti) => {
				_.windowManager.CloseWindow(this);
			});
		}

		//Adding to content of element
		softCurrencyPacks = _.gameModel.settings.shop_packs.getSoftCurrencyPacks();
		energyPacks = _.gameModel.settings.shop_packs.getEnergyPacks();

	    softPackItems = new List<ShopPackItem>();


		foreach (package package in softCurrencyPacks)
		{
            // Packs without a store product get no item, so each tab shows only packs the store
            // returned.
            if (package.realProduct != null)
		    {
                GameObject newPack = Instantiate(packPrefab);
                softPackItems.Add(newPack.GetComponent<ShopPackItem>());
                softPackItems[softPackItems.Count - 1].Init(package, this, openingMethod);
                newPack.transform.parent = softCurrencyContent.transform;
                newPack.transform.localScale = Vector3.one;
		    }
		}


        softCurrencyContent.GetComponent<Chui.PackLayout>().Revalidate();

		foreach (package package in energyPacks)
		{

		    if (package.realProduct != null)
		    {
		        GameObject newPack = Instantiate(packPrefab);
		        // Energy items share softPackItems, so DisableAllButtons and
		        // InformAboutOpeningMethod reach both tabs.
		        softPackItems.Add(newPack.GetComponent<ShopPackItem>());

		        softPackItems[softPackItems.Count - 1].Init(package, this, openingMethod);
		        newPack.transform.parent = energyContent.transform;
		        newPack.transform.localScale = Vector3.one;
		    }
		}
        energyContent.GetComponent<Chui.PackLayout>().Revalidate();
		SetTab(initialTab);

		Util.GetEventHandlers(coinTabButton).onClicked.Add(
			(TouchInfo ti) =>
			{
				SetTab(coinTab);
				return true;
			}
			);
		Util.GetEventHandlers(energyTabButton).onClicked.Add(
			(TouchInfo ti) =>
			{
				SetTab(energyTab);
				return true;
			}
			);
	}

    public const string energyTab = "energy_tab";
    public const string coinTab = "coin_tab";
    /// <summary>
    /// Static, so a caller can choose the tab before the window starts, and the choice stays for
    /// later openings.
    /// </summary>
    public static string initialTab = coinTab;
    
	public void CloseMe ()
	{
		_.windowManager.CloseWindow(this);
    }

	public void DisableAllButtons ()
	{
		foreach (ShopPackItem item in softPackItems)
		{
			item.button.isDisabled = true;
		}
	}

    public void InformAboutOpeningMethod(string method)
    {
        // Before Start builds the list it is null, so an early value only lands in the field,
        // which Start then passes to each item's Init.
        if (softPackItems != null)
        {
            foreach (ShopPackItem item in softPackItems)
            {
                item.openingMethod = method;
            }
        }
    }
	private string currentTab = string.Empty;

	public void SetTab (string tab)
	{
		// A repeat of the current tab does nothing; any tab string other than energyTab shows the
		// coin tab.
		if (currentTab == tab)
		{ return;}
		currentTab = tab;
		bool energy = tab == energyTab;

		energyTabOn.SetActive(energy);
		energyTabOff.SetActive(!energy);
		energyContent.SetActive(energy);

		coinTabOn.SetActive(!energy);
		coinTabOff.SetActive(energy);
		softCurrencyContent.SetActive(!energy);
	}

	public void SetQuitButtonAction (System.Action action)
	{
		// The flag makes a later Start keep this handler, which runs the action if given and then
		// closes the window.
		wasCloseOverrriden = true;
		backButton.SetClickListener ((Chui.TouchInfo ti) =>
			{
				if (action != null)
				{
					action();
				}
				_.windowManager.CloseWindow(this);
			});
	}

	[System.Serializable]
	public class Pack
	{
		public GameObject button;
		public int amount;
	}
}
