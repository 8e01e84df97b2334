// Stands in for the engine's in-app purchasing package (UnityEngine.Purchasing) and the app store
// behind it. The store answers unpaid: every purchase is declined and nothing is owned or restored,
// unless a test marks a product paid with StoreAccount.MarkPaid. It answers on a later frame, as a
// store does over the network.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    // The stand-in store always initialises: it has every product the game sets up.
    public enum InitializationFailureReason { }

    /// <summary>Stand-in only: the store's side, its catalogue and what the account has paid for.</summary>
    public static class StoreAccount
    {
        /// <summary>The store owner's catalogue for this app, in US dollars.</summary>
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

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // The game sets up non-consumable products only.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price)
        {
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, decimal price)
        {
            this.definition = definition;
            metadata = new ProductMetadata(price);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Product[] all;

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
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
            EngineHost.RunLater(() =>
            {
                var products = new List<Product>();
                foreach (var definition in builder.definitions)
                {
                    // The store reports what the account already owns.
                    products.Add(new Product(definition, StoreAccount.Prices[definition.id]) { hasReceipt = StoreAccount.IsPaid(definition.id) });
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

            // The game asks for the Apple extension only.
            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void InitiatePurchase(string productId)
            {
                EngineHost.RunLater(() =>
                {
                    var product = products.WithID(productId);
                    if (StoreAccount.IsPaid(productId))
                    {
                        product.hasReceipt = true;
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
                        if (StoreAccount.IsPaid(product.definition.id))
                        {
                            product.hasReceipt = true;
                            listener.ProcessPurchase(new PurchaseEventArgs(product));
                        }
                    }
                    callback(true);
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Raised when a receipt fails validation; the stand-in store never validates, so nothing raises it. It
    /// holds the namespace, which a script imports.</summary>
    public class IAPSecurityException : System.Exception { }
}
