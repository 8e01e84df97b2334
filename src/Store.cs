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
}
