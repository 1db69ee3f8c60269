using MATSDK;
using UnityEngine;

/// <summary>
/// Attribution tracking through the MAT SDK: sessions, deferred links, the player and purchases.
/// Made on first use.
/// </summary>
public class MATScript : MonoBehaviour
{
    private const string ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
    private const string CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";

    private static MATScript instance;
    private bool initialized;

    public static MATScript Instance {
        get {
            if (instance == null) {
                instance = new GameObject("MATScript").AddComponent<MATScript>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Called at start and again after login; the SDK is set up once.
    /// </summary>
    public void InitializeMAT() {
        if (initialized) {
            return;
        }
        MATBinding.Init(ADVERTISER_ID, CONVERSION_KEY);
        initialized = true;
    }

    public void MeasureSession() {
        MATBinding.MeasureSession();
    }

    public void CheckDefferedLinks() {
        MATBinding.CheckForDeferredDeeplink();
    }

    public void SetUser(PlayerData playerData) {
        if (playerData != null) {
            MATBinding.SetUserId(playerData.id.ToString());
        }
    }

    /// <summary>
    /// The product may be null when its id is not in the products list; then nothing is sent.
    /// </summary>
    public void ReportPurchase(PurchaseManager.Product product) {
        if (product == null) {
            return;
        }
        MATEvent purchase = new MATEvent("purchase");
        purchase.revenue = (double)product.amount;
        purchase.currencyCode = product.currency;
        purchase.advertiserRefId = product.id;
        MATBinding.MeasureEvent(purchase);
    }
}
