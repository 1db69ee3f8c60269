using UnityEngine;

public class BuyTransaction {

	private package transactionInformation;

	/// <summary>
	/// The package supplies the product id, price in micros, currency and unique_id used for the
	/// purchase.
	/// </summary>
	public BuyTransaction(package transactionInformation){
		this.transactionInformation = transactionInformation;
	}

	/// <summary>
	/// Static, so it stays set across instances; nothing here resets it.
	/// </summary>
	public static bool wasTryingToMakeTransaction = false;

	public void startTransaction(string openingMethod){
		Debug.Log("Transaction started. Trying to buy: " + transactionInformation.realProduct.id + " " + openingMethod );
		wasTryingToMakeTransaction = true;

		// make a call to our backend to get information about ordering this product with google
		// after the return we need to call this
		_.endpoints.RegisterPayment("google", transactionInformation.unique_id, transactionInformation.realProduct.micros.ToString(), transactionInformation.realProduct.currency, (string str) => {
			// On failure the throbber is removed and input enabled again before the error popup
			// opens, so the popup can be dismissed.
			if(str.Contains("Exception")){
				_.endpoints.SentPaymentsError("exception:" + str, "-1", openingMethod);
				_.windowManager.DisposeThrobberAndEnableInput();
				_.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>().Init(_.lockit.Get("purchase_failed_error", _.language), null, null);
			}else{
				_.purchaseManager.BuyProduct(transactionInformation.unique_id, str, openingMethod);
			}
		});
	}

	private void tryToUpdateMainWindow(float valueToUpdate){
		//Check to see if we have the main window open if we do update that front end
		GameObject mainWindow = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
		if(mainWindow != null){
			mainWindow.GetComponent<MiniGameWindow>().enqueueSoftCurrency(_.player.SoftCurrency,  valueToUpdate, 0f, 0.5f);
		}
	}

}
