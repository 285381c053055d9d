// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener, the configuration builder, Initialize and the
// store controller. Initialize answers OnInitialized at once with the listed products; every purchase is
// answered unpaid (OnPurchaseFailed with PaymentDeclined) at once. Only BillingStandIn.CompletePurchaseForTest or
// PassNextPurchaseForTest, called by a test, makes one pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored here; in Unity IAP they decide which stores the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public HashSet<ProductDefinition> products => new HashSet<ProductDefinition>(definitions);

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }

        internal IEnumerable<ProductDefinition> Definitions => definitions;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.Definitions.Select(d => new Product(d)));
            BillingStandIn.current = store;
            listener.OnInitialized(store, store);
        }
    }

    sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal readonly IStoreListener listener;
        internal bool passNext;

        internal StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (passNext && product != null)
            {
                passNext = false;
                BillingStandIn.CompletePurchaseForTest(product.definition.id);
                return;
            }
            Console.Out.WriteLine("[billing] purchase " + product?.definition.id + " declined");
            listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
        }

        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

        public T GetExtension<T>() where T : IStoreExtension => this is T ext ? ext : default;

        /// <summary>
        /// This stub always reports false, as though restoring failed, and finds no purchases;
        /// Unity IAP on Apple stores reports true once restoring succeeds and replays earlier
        /// purchases through ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(false);
    }

    /// <summary>Test-only access to the billing stand-in.</summary>
    public static class BillingStandIn
    {
        internal static StandInStore current;
        static int transactions;

        /// <summary>
        /// For tests only: completes a purchase of the product (its store id, or the id before a "_suffix") as if paid,
        /// by calling the listener's ProcessPurchase, and returns its answer.
        /// </summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            if (current == null) throw new InvalidOperationException("UnityPurchasing.Initialize has not been called.");
            var product = current.products.WithID(productId)
                ?? current.products.all.FirstOrDefault(p => p.definition.id.StartsWith(productId + "_", StringComparison.Ordinal))
                ?? throw new ArgumentException("No product '" + productId + "'.");
            string transaction = "TEST." + ++transactions;
            string purchaseJson = Json(new Dictionary<string, string> { ["orderId"] = transaction, ["productId"] = product.definition.storeSpecificId, ["purchaseToken"] = transaction });
            string payload = Json(new Dictionary<string, string> { ["json"] = purchaseJson, ["signature"] = "" });
            product.transactionID = transaction;
            // The receipt always names GooglePlay and its payload carries an empty signature,
            // unlike a real Google Play receipt, whose payload holds the store's signature.
            product.receipt = Json(new Dictionary<string, string> { ["Store"] = "GooglePlay", ["TransactionID"] = transaction, ["Payload"] = payload });
            return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>For tests only: the next purchase the game starts is paid, and processed at once.</summary>
        public static void PassNextPurchaseForTest() => current.passNext = true;

        static readonly System.Text.Json.JsonSerializerOptions jsonOptions
            = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static string Json(Dictionary<string, string> values) => System.Text.Json.JsonSerializer.Serialize(values, jsonOptions);
    }
}
