/*
 * Answers whether the user owns either premium product. Ownership is read from Store on the first
 * query and again after each purchase through OnPurchased. Buying and price lookups are passed
 * straight to Store for the two products.
 */
using UnityEngine;

namespace PriroMex {
    public sealed class Premium : Essential<Premium> {
        private static bool premium;
        private static bool ready;

        public override int GetPriority() {
            return -1000;
        }

        private static void LoadPremium() {
            premium = Store.IsOwned(ProductIds.PREMIUM) || Store.IsOwned(ProductIds.PREMIUM_DEAL);
            ready = true;
        }

        public static bool IsPremium() {
            // Store reports nothing owned before it is initialized, so a first query made then
            // caches false, and that value stays until OnPurchased recomputes it.
            if (!ready) {
                LoadPremium();
            }

            return premium;
        }

        protected override void OnPurchased(string ID) {
            // Both products are checked whatever ID was bought, and ready is left as it is.
            premium = Store.IsOwned(ProductIds.PREMIUM) || Store.IsOwned(ProductIds.PREMIUM_DEAL);
        }

        public static void Buy() {
            Debug.Log("ATTEMPTING TO BUY PREMIUM");
            Store.Buy(ProductIds.PREMIUM);
        }

        public static void BuyDeal() {
            Debug.Log("ATTEMPTING TO BUY PREMIUM DEAL");
            Store.Buy(ProductIds.PREMIUM_DEAL);
        }

        public static string GetPrice() {
            return Store.GetLocalizedProductPrice(ProductIds.PREMIUM);
        }

        public static string GetPriceDeal() {
            return Store.GetLocalizedProductPrice(ProductIds.PREMIUM_DEAL);
        }
    }
}
