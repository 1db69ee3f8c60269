// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test's own call says paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }

    /// <summary>Numbered as Unity IAP numbers them.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }

    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>
    /// Empty here; Unity IAP's IExtensionProvider offers GetExtension&lt;T&gt;() for store-specific
    /// extensions.
    /// </summary>
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    /// <summary>Store-specific ids of a product, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        /// <summary>
        /// Takes one store name per call, where Unity IAP's IDs.Add takes any number of them.
        /// </summary>
        public void Add(string id, string store) { byStore[store] = id; }

        internal string For(string store)
        {
            string id;
            return byStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.For(StandInStore.StoreName);
            definitions.Add(new ProductDefinition(id, string.IsNullOrEmpty(storeId) ? id : storeId, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>The receipt of the last purchase, as Unity IAP's JSON {"Store", "TransactionID", "Payload"}; null before.</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product[] all { get { return products; } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Reports to the listener on the next frame: OnInitialized with the configured products
        /// (the stand-in store has no catalogue: price 0, currency USD, blank title and description), or
        /// OnInitializeFailed(NoProductsAvailable) when none were configured.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.definitions
                .Select(d => new Product(d, new ProductMetadata("0", "", "", "USD", 0m)))
                .ToArray();
            var controller = new StandInStore.Controller(listener, new ProductCollection(products));
            StandInStore.Later(() =>
            {
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>
    /// The billing stand-in. It is Google Play as far as the game can tell. Every purchase is declined
    /// (OnPurchaseFailed with PaymentDeclined) unless a test has called SetNextPurchasePaid(true): then
    /// the next purchase is paid and ProcessPurchase gets a Google Play receipt. Answers come on the next frame.
    /// </summary>
    public static class StandInStore
    {
        public const string StoreName = GooglePlay.Name;

        static bool nextPaid;
        static int transactions;

        /// <summary>Test hook: whether the next InitiatePurchase is paid (true) or declined (false, the default).
        /// It applies to one purchase only.</summary>
        public static void SetNextPurchasePaid(bool paid) { nextPaid = paid; }

        internal class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection;

            internal Controller(IStoreListener listener, ProductCollection collection)
            {
                this.listener = listener;
                this.collection = collection;
            }

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(string productId, string payload)
            {
                Product product = collection.WithID(productId);
                bool paid = nextPaid;
                nextPaid = false;
                Later(() =>
                {
                    if (product == null)
                    {
                        listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                        return;
                    }
                    if (!paid)
                    {
                        Debug.Log("StandInStore: purchase of " + productId + " declined (unpaid)");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = "GPA.stand-in." + (++transactions);
                    product.receipt = Receipt(product, payload);
                    // ProcessPurchase's result is dropped: a Pending answer is treated as Complete
                    // here, while Unity IAP keeps such a purchase pending and delivers it again
                    // until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }

        /// <summary>Unity IAP's receipt for Google Play: the Payload is a JSON string of the purchase
        /// data ("json") and its signature (blank: the stand-in has no signing key).</summary>
        static string Receipt(Product product, string payload)
        {
            var purchase = new Dictionary<string, object> {
                { "orderId", product.transactionID },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "developerPayload", payload ?? "" },
                { "purchaseToken", "stand-in-token-" + transactions } };
            var googlePayload = new Dictionary<string, object> {
                { "json", MiniJSON.Json.Serialize(purchase) },
                { "signature", "" } };
            return MiniJSON.Json.Serialize(new Dictionary<string, object> {
                { "Store", StoreName },
                { "TransactionID", product.transactionID },
                { "Payload", MiniJSON.Json.Serialize(googlePayload) } });
        }

        internal static void Later(Action action)
        {
            var go = new GameObject("StandInStore");
            go.AddComponent<NextFrame>().action = action;
        }

        /// <summary>Runs its action on its first Update, then removes itself.</summary>
        class NextFrame : MonoBehaviour
        {
            internal Action action;

            void Update()
            {
                Destroy(gameObject);
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }
}
