// Stands in for Unity IAP (UnityEngine.Purchasing), the billing service. Initialize answers on a later
// frame with the products the ConfigurationBuilder added, priced as Unity IAP's own fake store prices
// products when there is no real store (0.01 USD). Every purchase is unpaid: it fails with
// PaymentDeclined on a later frame and carries no receipt. Only a test's own call to
// StandardPurchasingModule.TestOnlyPayNextPurchase makes the next purchase pay.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined, Unknown }

    public enum PurchaseProcessingResult { Complete }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }

        internal ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// availableToPurchase is always true in this stub, whereas in Unity IAP it is false for a
        /// product the store did not report as purchasable.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(0.01m, "USD");
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id) return product;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        internal static bool payNextPurchase;

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        /// <summary>Only tests call this: the next purchase is paid, and ProcessPurchase gets the product with
        /// a Google Play style receipt set.</summary>
        public static void TestOnlyPayNextPurchase()
        {
            payNextPurchase = true;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored here, while Unity IAP takes its store setup from the
        /// module passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!productIds.Contains(id)) productIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (string id in builder.productIds) products.Add(new Product(id));
            Debug.Log("[Purchasing] Initialize with " + products.Count + " products");
            EngineHost.Later(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new StoreController(listener, products.ToArray()), new ExtensionProvider());
            });
        }

        class ExtensionProvider : IExtensionProvider { }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;
            int transactions;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, Product[] all)
            {
                this.listener = listener;
                products = new ProductCollection(all);
            }

            public void InitiatePurchase(Product product)
            {
                bool paid = StandardPurchasingModule.payNextPurchase;
                StandardPurchasingModule.payNextPurchase = false;
                Debug.Log("[Purchasing] InitiatePurchase " + product.definition.id + (paid ? " (paid by the test)" : " (unpaid)"));
                EngineHost.Later(() =>
                {
                    if (!paid)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    transactions++;
                    string transactionId = "TEST." + transactions;
                    // The receipt form Unity IAP gives a Google Play purchase.
                    string purchase = JsonConvert.SerializeObject(new { orderId = transactionId, productId = product.definition.id, purchaseToken = "test-token-" + transactions });
                    string payload = JsonConvert.SerializeObject(new { json = purchase, signature = "test-only" });
                    product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = transactionId, Payload = payload });
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
