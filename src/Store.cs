using UnityEngine;
using UnityEngine.Purchasing;

namespace PriroMex {
    public struct ProductInfo {
        public readonly string ID;
        public readonly ProductType type;

        public ProductInfo(string id, ProductType type) {
            ID = id;
            this.type = type;
        }

        /// <summary>
        /// Lets a ProductInfo be passed wherever a product ID string is expected.
        /// </summary>
        public static implicit operator string(ProductInfo item) {
            return item.ID;
        }
    }

    public static class ProductIds {
        public static ProductInfo PREMIUM = new ProductInfo("remove_ads", ProductType.NonConsumable);
        public static ProductInfo PREMIUM_DEAL = new ProductInfo("remove_ads_low", ProductType.NonConsumable);
    }

    /// <summary>
    /// The billing service's listener, set up with the premium products. Its static calls give
    /// ownership and prices, start purchases and restores; a processed purchase raises
    /// Neuron.Purchased.
    /// </summary>
    public sealed class Store : Essential<Store>, IStoreListener
    {
        private IStoreController controller;
        private IExtensionProvider extensions;

        protected override void Awake()
        {
            base.Awake();
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(ProductIds.PREMIUM.ID, ProductIds.PREMIUM.type);
            builder.AddProduct(ProductIds.PREMIUM_DEAL.ID, ProductIds.PREMIUM_DEAL.type);
            // The service answers later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// False until the service has answered the set-up, and while no Store lives.
        /// </summary>
        public static bool IsInitialized()
        {
            return instance != null && instance.controller != null && instance.extensions != null;
        }

        /// <summary>
        /// A product is owned when it has a receipt; nothing is owned before the set-up.
        /// </summary>
        public static bool IsOwned(string id)
        {
            if (!IsInitialized())
            {
                return false;
            }

            Product product = instance.controller.products.WithID(id);
            return product != null && product.hasReceipt;
        }

        /// <summary>
        /// Starts a purchase; its result comes later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public static void Buy(string id)
        {
            if (!IsInitialized())
            {
                Debug.LogWarning("Store: cannot buy " + id + ": the store is not initialized");
                return;
            }

            Product product = instance.controller.products.WithID(id);
            if (product == null || !product.availableToPurchase)
            {
                Debug.LogWarning("Store: cannot buy " + id + ": the product is not available");
                return;
            }

            instance.controller.InitiatePurchase(id);
        }

        /// <summary>
        /// The store's price text such as "$0.99"; "" before the set-up or for an unknown product.
        /// </summary>
        public static string GetLocalizedProductPrice(string id)
        {
            if (!IsInitialized())
            {
                return "";
            }

            Product product = instance.controller.products.WithID(id);
            if (product == null || product.metadata == null || product.metadata.localizedPriceString == null)
            {
                return "";
            }

            return product.metadata.localizedPriceString;
        }

        /// <summary>
        /// Asks the App Store for earlier purchases; each one comes back through ProcessPurchase.
        /// </summary>
        public static void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.LogWarning("Store: cannot restore purchases: the store is not initialized");
                return;
            }

            IAppleExtensions apple = instance.extensions.GetExtension<IAppleExtensions>();
            if (apple == null)
            {
                Debug.LogWarning("Store: cannot restore purchases on this platform");
                return;
            }

            apple.RestoreTransactions(result => Debug.Log("Store: restore purchases " + (result ? "finished" : "failed")));
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
            Debug.Log("Store: initialized");
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("Store: initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string id = e.purchasedProduct.definition.id;
            Debug.Log("Store: purchased " + id);
            Neuron.Purchased(id);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            string id = product != null ? product.definition.id : "unknown product";
            Debug.LogWarning("Store: purchase of " + id + " failed: " + reason);
        }
    }
}
