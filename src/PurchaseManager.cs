using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System.Text;
using MiniJSON;
using System;
/// <summary>
/// This clas should handle all the purchases that happen in our game.
/// </summary>
public class PurchaseManager : IStoreListener {
	//This is the request time period that will ask the servers what is the latst transaction
	private const float REQUEST_TIME = 5f;
	//Store controller reference
	private IStoreController controller;
	//This parameter indicates if the controoler is initialized
	private bool isInitialized;
	//This is the time that goes after a request will be made.
	private float time;
	//This paramter indicates if the system is getting the response needed by the server.
	private bool waitingForResponse;
	//Information of the products that are in the store
	private List<Product> products = new List<Product> ();
	//This is how many commercials has the player watched
	public int watchedCommercials;

	//This is the place the payment was started from, used for logging
	private string startPaymentMethod = "none";
	/// <summary>
	/// This class contains the information about the products in our game.
	/// </summary>
	public class Product{
		//The product identifier
		public string id;
		//The title of the product
		public string title;
		//The description of the product
		public string description;
		//The price of the product
		public string price;
		//Product currency
		public string currency;
		//The country code
		public string countryCode;
		//This is how much does the player have to pay for this in his local currency
		public decimal amount;
		//This is how much does the player have to pay for this in micro dolars
		public long micros;

		public override string ToString ()
		{
			return string.Format ("[Product [: productId: {0}, title: {1}, price: {2}, currency: {3}, description: {4}, countryCode: {5}]]", this.id, this.title, this.price, this.currency, this.description,this.countryCode);
		}
		/// <summary>
		/// This function is used to get a string repsentation of the price
		/// </summary>
		/// <returns>The full price string.</returns>
		public string getFullPriceString()
		{
			return price;
		}

	}
	//This store the information about the needed transactions to be tested or verified
	private class PaymentInfo{
		public string txid;
		public string productId;
	}
	private List<PaymentInfo> confirmationList = new List<PaymentInfo> ();
	
	
	/// <summary>
	/// 	This function is used to initialize the Store Manager
	/// </summary>
	public void Initialize()
	{
		//Setting the configuration
		StandardPurchasingModule module = StandardPurchasingModule.Instance ();
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (module);
		//Add the products based on the package list information that we receive from the server
		foreach(package p in @_.gameModel.settings.packages)
		{
			// Every package is registered as consumable under one shared id, mapped to its Google
			// Play and Apple ids.
			builder.AddProduct(p.unique_id, ProductType.Consumable, new IDs(){
				{p.gplay_id, GooglePlay.Name},
				{p.ios_id, AppleAppStore.Name},
			});
		}
		
		// Initialization finishes asynchronously; OnInitialized sets isInitialized, and until then
		// BuyProduct does nothing.
		UnityPurchasing.Initialize(this, builder);
	}
	/// <summary>
	/// Gets a value indicating whether this instance is initialized.
	/// </summary>
	/// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
	public bool IsInitialized {
		get { return isInitialized; }
	}

	void InitializeForWeb()
	{

		// Web builds take the product list straight from the server instead of the app store.
		@_.endpoints.GetShopProducts (
			(res => {
			products = res.products;
			Debug.Log("PRODUCTS");
			foreach(Product p in products)
			{
				Debug.Log(p.ToString ());
			}
			isInitialized = true;
		}));
	}


	/// <summary>
	/// Raises the initialized event.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="extensions">Extensions.</param>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		foreach(var prod in controller.products.all)
		{
			Debug.Log ("PRODUCT: " + prod.metadata.localizedTitle + " price: " + prod.metadata.localizedPriceString);
			Product p = new Product ();
			p.id = prod.definition.id;
			p.title = prod.metadata.localizedTitle;
			p.description = prod.metadata.localizedDescription;
			p.price = string.Format("{0} {1}",prod.metadata.localizedPrice.ToString (),prod.metadata.isoCurrencyCode);
			p.currency = prod.metadata.isoCurrencyCode;
			// countryCode holds the currency code here, not a country.
			p.countryCode = prod.metadata.isoCurrencyCode;
			p.amount = prod.metadata.localizedPrice;
			// Price in micros is the localized price times one million, e.g. 4.99 becomes 4990000;
			// the cast truncates any smaller fraction.
			p.micros = (long)(new decimal(1000000) * prod.metadata.localizedPrice);
			this.products.Add(p);
		}


		
		//This indicates now that the store is initilized.
		isInitialized = true;
		
	}
	/// <summary>
	/// Raises the initialize failed event.
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("INITIALIZATION FAILED");
	}

	///<summary>
	/// This class is used to process the receipt when it is bought
	///</summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		
		//Reading the receipt to find out which store it comes from
		var dict = (Dictionary<string, object>) Json.Deserialize(e.purchasedProduct.receipt);
		// The receipt must carry a Store key; a receipt without it makes this cast or lookup
		// throw.
		var store = dict ["Store"].ToString();
		
		// Receipts from a store other than fake, GooglePlay or AppleAppStore fall through with no
		// claim sent but are still marked complete.
		if (store == "fake") {
			
			@_.endpoints.BuyPackage (e.purchasedProduct.definition.id, 
			                       (pd => 
			 {
				@_.windowManager.DisposeThrobberAndEnableInput ();
				
				//Finding the product information
				Product res = GetProductInformation (e.purchasedProduct.definition.id);
				@_.UpdatePlayerData (pd, true);
				
				
				//Doing this if the go is open
				
				GameObject wd = @_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.giftWindow);
				
				if (wd != null) {
					
					wd.GetComponent<GiftWindow> ().OnPurchase (res);
				}

			}));
			
		} else if (store == "GooglePlay") {
			// Google receipts nest a second JSON string under Payload holding the purchase json
			// and its signature, which the server checks.
			var payloadDict = (Dictionary<string, object>) Json.Deserialize( dict["Payload"].ToString() );
			
			var json = payloadDict["json"].ToString();
			var sig = payloadDict["signature"].ToString();
			
			// Input is re-enabled before the server claim returns, so the player can act while the
			// claim is pending.
			@_.windowManager.DisposeThrobberAndEnableInput();
			
			//send request to backend
			@_.endpoints.ClaimGoogleReceipt(json,sig , (
				(BuyResponse info)=> {
					// Product info may be null if the id is not in the products list, and it is
					// used for logging on success.
					Product p = GetProductInformation(e.purchasedProduct.definition.id);
					
					if(info.success)
					{
						@_.fb.LogPaymentSuccess((float)p.amount,p.currency);
						//Log this in the mat script as well.
						MATScript.Instance.ReportPurchase(p);
					}
					
					// Player data is applied even when success is false, so the server's state
					// always replaces the local one.
					@_.UpdatePlayerData(info.playerData,true);
					
					if(info.success)
					{
						GameObject wd = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);
						if(wd!=null){
							wd.GetComponent<GiftWindow>().OnPurchase(p);
						}
					}
				}));
			
		} else if (store == "AppleAppStore") {
			
			//Getting the response from apple
			var applePayload = dict["Payload"].ToString();
			
			// dispose throbber, enable input
			@_.windowManager.DisposeThrobberAndEnableInput ();
			
			//Sending the data to the backend
			@_.endpoints.ClaimAppleReceipt(e.purchasedProduct.definition.id,applePayload,
			                               e.purchasedProduct.metadata.isoCurrencyCode,( (BuyResponse info) => {
				Product p = GetProductInformation(e.purchasedProduct.definition.id);
				if(info.success)
				{
					@_.fb.LogPaymentSuccess((float)p.amount,p.currency);
					//Log this in the mat script as well.
					MATScript.Instance.ReportPurchase(p);
					
				}
				@_.UpdatePlayerData(info.playerData,true);
				if(info.success)
				{
					GameObject wd = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);
					if(wd!=null){
						wd.GetComponent<GiftWindow>().OnPurchase(p);
					}
				}
			}));
		}

		// Reset so a later failure report is not tagged with the place this purchase started from.
		startPaymentMethod = "none";
		
		// Complete is returned at once, before the backend answers, so the store does not
		// redeliver this purchase even if the server claim later fails.
		return PurchaseProcessingResult.Complete;
	}
	/// <summary>
	/// Raises the purchase failed event.
	/// </summary>
	/// <param name="i">I.</param>
	/// <param name="p">P.</param>
	public void OnPurchaseFailed(UnityEngine.Purchasing.Product i , PurchaseFailureReason p) {
		@_.fb.LogPaymentFailed ();

		//Report the error to the backend
		@_.endpoints.SentPaymentsError(p.ToString(),((int)p).ToString(),startPaymentMethod);
		
		// dispose throbber, enable input
		@_.windowManager.DisposeThrobberAndEnableInput ();
		
		// A user cancel is still logged and reported to the backend, but shows no error popup.
		if (p != PurchaseFailureReason.UserCancelled)
		{
			GameObject obj = @_.windowManager.OpenWindow(@_.WindowsCatalogue.modalPopup);
			ModalPopup pop = obj.GetComponent<ModalPopup>();
			pop.Init(@_.lockit.Get("purchase_failed_error", @_.language), null, null);
		}

		startPaymentMethod = "none";
	}
	
	/// <summary>
	/// Gets the product information.
	/// </summary>
	/// <returns>The product information.</returns>
	/// <param name="id">Identifier.</param>
	public Product GetProductInformation(string id)
	{
		foreach(Product p in this.products)
		{
			if(p.id == id)
			{
				return p;
			}
		}
		return null;
	}
	/// <summary>
	/// Buies the product.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	/// <param name="payload">Payload.</param>
	/// <param name="openMethod">Open method.</param>
	public void BuyProduct(string productId,string payload, string openMethod)
	{
		if(IsInitialized)
		{
			// startPaymentMethod is set only when a purchase is actually started, so failure logs
			// tag the right origin.
			controller.InitiatePurchase(productId,payload);
			startPaymentMethod = openMethod;
		}
	}
	
	
	/// <summary>
	/// TThis function is used to show the commercial
	/// </summary>
	public void ShowCommercial()
	{
		// When no ad is loaded nothing is shown and the watch counter stays as it is.
		if (Heyzap.HZIncentivizedAd.IsAvailable ()) {
			
			

			//Build the productId parameter
			Dictionary<string, string> productIdParams = new Dictionary<string, string> ();
			productIdParams.Add ("productId", "rewardedAd");
			productIdParams.Add ("type", "energy");
			// The ad definition asks for 5 energy, but the reward popup computes energy from the
			// server settings instead.
			productIdParams.Add ("amount", "5");
			string productId = Json.Serialize (productIdParams);

			
			
			//Build the incentivized parameter
			Dictionary<string, string> incentivizedParams = new Dictionary<string, string> ();
			incentivizedParams.Add ("game_id", @_.gameId);
			incentivizedParams.Add ("player_id", @_.player.id.ToString());
			incentivizedParams.Add ("client_ip", Utilities.GetIpAddress());
			incentivizedParams.Add ("definition", productId);
			Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions ();

			//Serialize, encode the data
			string incentivized = Json.Serialize (incentivizedParams);
			var plainTextBytes = System.Text.Encoding.UTF8.GetBytes (incentivized);
			// The JSON is Base64-encoded from UTF-8 so it passes through the ad SDK as a plain
			// string.
			string base64 = System.Convert.ToBase64String (plainTextBytes);

			//Set the data
			options.IncentivizedInfo = base64;
			
			//Show the commercial
			Heyzap.HZIncentivizedAd.ShowWithOptions (options);

			//Counting the watched comercials
			this.watchedCommercials++;
		}
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		if(!waitingForResponse)
		{
			// Polling runs only while something is pending, and the countdown pauses otherwise, so
			// the first poll after new work can fire at once if time is already at or below zero.
			if(confirmationList.Count > 0 || watchedCommercials > 0 )
			{
				time -= Time.deltaTime;
				
				if(time <= 0) 
				{
					// Adding instead of resetting keeps the period steady; with a 0.1s frame
					// overshoot the next poll still comes 5s after the scheduled one.
					time += REQUEST_TIME;
					
					waitingForResponse = true;
					
					
					// Polls the server for confirmed transactions and rewarded ad views;
					// waitingForResponse stays true until this callback runs, so a request that
					// never answers stops all further polling.
					@_.endpoints.PaymentPoke(new Action<PaymentPokeResponse>((PaymentPokeResponse res) => {

						waitingForResponse = false;

						foreach(string s in res.products)
						{
							foreach(PaymentInfo confirmation in this.confirmationList)
							{
								if(confirmation.txid == s)
								{
									//Do some confirmation and delete from the list
									this.confirmationList.Remove(confirmation);

									//Log event
									OnPurchase(confirmation.productId);
									// Leaving the inner loop right after Remove is required;
									// continuing to enumerate a List that was just changed throws.
									break;
								}
							}
						}

						// Player data is refreshed when a transaction or an ad view came back.
						if(res.products.Count > 0 || res.watchedCommercials > 0)
						{
							@_.UpdatePlayerData(res.playerData, true);
						}

						//Add here the number of watched commercials
						this.watchedCommercials = Mathf.Max(0, this.watchedCommercials - res.watchedCommercials);

						if(res.watchedCommercials > 0) {

							GameObject rewardPopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.RewardModalPopup);
							// Energy granted is views times the configured per-ad energy, e.g. 2
							// views with commercial_energy 5 gives 10.
							var reward = new RewardInformation(res.watchedCommercials * @_.gameModel.settings.global_settings.commercial_energy, RewardType.Energy, 0);


							rewardPopup.GetComponent<RewardModalPopup>().SetUp(
								new [] {reward },
								RewardModalPopup.ButtonMode.OneButton,  () => {
									@_.windowManager.CloseWindow(rewardPopup);
								}, null, String.Empty);
						}
					}));
				}
			}
		}
	}

	/// <summary>
	/// Purchase has been complited. Now we also need to handle the target
	/// </summary>
	/// <param name="productId">Purchased Product ID.</param>
	private void OnPurchase(string productId)
	{
		var prod = GetProductInformation (productId);
		
		//Doing this if the go is open
		GameObject wd = @_.windowManager.GetOpenedWindow (@_.WindowsCatalogue.giftWindow);
		
		if (wd != null) {
			wd.GetComponent<GiftWindow> ().OnPurchase (prod);
		}
	}
}
