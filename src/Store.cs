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
    public sealed class Store : Essential<Store>, IStoreListener {
        private IStoreController controller;
        private IExtensionProvider extensions;

        protected override void Awake() {
            base.Awake();
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(ProductIds.PREMIUM.ID, ProductIds.PREMIUM.type);
            builder.AddProduct(ProductIds.PREMIUM_DEAL.ID, ProductIds.PREMIUM_DEAL.type);
            // The service answers later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// False until the service has answered the set-up.
        /// </summary>
        public static bool IsInitialized() {
            return instance != null && instance.controller != null;
        }

        /// <summary>
        /// A product is owned when it has a receipt; nothing is owned before the set-up.
        /// </summary>
        public static bool IsOwned(string id) {
            return IsInitialized() && instance.controller.products.WithID(id).hasReceipt;
        }

        /// <summary>
        /// Starts a purchase; its result comes later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public static void Buy(string id) {
            if (IsInitialized()) {
                instance.controller.InitiatePurchase(id);
            }
        }

        /// <summary>
        /// The store's price text such as "$0.99"; "" before the set-up.
        /// </summary>
        public static string GetLocalizedProductPrice(string id) {
            return IsInitialized() ? instance.controller.products.WithID(id).metadata.localizedPriceString : "";
        }

        /// <summary>
        /// Asks the App Store for earlier purchases; each one comes back through ProcessPurchase.
        /// </summary>
        public static void RestorePurchases() {
            if (IsInitialized()) {
                instance.extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Store: restore purchases " + (result ? "finished" : "failed")));
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            this.controller = controller;
            this.extensions = extensions;
            Debug.Log("Store: initialized");
        }

        public void OnInitializeFailed(InitializationFailureReason error) {
            Debug.LogWarning("Store: initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            string id = e.purchasedProduct.definition.id;
            Debug.Log("Store: purchased " + id);
            Neuron.Purchased(id);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
            Debug.LogWarning("Store: purchase of " + product.definition.id + " failed: " + reason);
        }
    }
}
