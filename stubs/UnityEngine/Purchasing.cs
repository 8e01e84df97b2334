// Stands in for the engine's in-app purchasing package (UnityEngine.Purchasing) and the app store
// behind it. The store answers unpaid: every purchase is declined and nothing is owned or restored,
// unless a test marks a product paid with StoreAccount.MarkPaid. It answers on a later frame, as a
// store does over the network.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>Stand-in only: the store's side, its catalogue and what the account has paid for.</summary>
    public static class StoreAccount
    {
        /// <summary>The store owner's catalogue for this app, in US dollars. A product without a price is not available.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>
        {
            { "remove_ads", 2.99m },
            { "remove_ads_low", 0.99m },
        };

        static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>Only a test calls this: the account has paid for the product.</summary>
        public static void MarkPaid(string productId)
        {
            paid.Add(productId);
        }

        internal static bool IsPaid(string productId)
        {
            return paid.Contains(productId);
        }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price)
        {
            localizedPrice = price;
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            isoCurrencyCode = "USD";
        }

        public string localizedPriceString { get; }
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, bool available, decimal price)
        {
            this.definition = definition;
            availableToPurchase = available;
            metadata = new ProductMetadata(price);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public bool hasReceipt { get; private set; }
        public string receipt { get; private set; }

        internal void GiveReceipt()
        {
            hasReceipt = true;
            receipt = "{\"Store\":\"StandInStore\",\"ProductId\":\"" + definition.id + "\"}";
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return (Product[])products.Clone(); }
        }

        public Product WithID(string id)
        {
            return Array.Find(products, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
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

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.definitions.ToArray();
            EngineHost.RunLater(() =>
            {
                var products = new List<Product>();
                bool anyAvailable = false;
                foreach (var definition in definitions)
                {
                    bool available = StoreAccount.Prices.TryGetValue(definition.id, out decimal price);
                    anyAvailable |= available;
                    var product = new Product(definition, available, price);
                    // The store reports what the account already owns.
                    if (available && definition.type != ProductType.Consumable && StoreAccount.IsPaid(definition.id))
                    {
                        product.GiveReceipt();
                    }
                    products.Add(product);
                }
                if (!anyAvailable)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new Store(listener, new ProductCollection(products.ToArray()));
                listener.OnInitialized(store, store);
            });
        }

        /// <summary>The store once initialised: its controller and its Apple extension.</summary>
        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void InitiatePurchase(string productId)
            {
                EngineHost.RunLater(() =>
                {
                    var product = products.WithID(productId);
                    if (product == null || !product.availableToPurchase)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (StoreAccount.IsPaid(productId))
                    {
                        product.GiveReceipt();
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                EngineHost.RunLater(() =>
                {
                    foreach (var product in products.all)
                    {
                        if (product.availableToPurchase && product.definition.type != ProductType.Consumable
                            && StoreAccount.IsPaid(product.definition.id))
                        {
                            product.GiveReceipt();
                            listener.ProcessPurchase(new PurchaseEventArgs(product));
                        }
                    }
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Raised when a receipt fails validation; the stand-in store never validates, so nothing raises it.</summary>
    public class IAPSecurityException : System.Exception { }
}
