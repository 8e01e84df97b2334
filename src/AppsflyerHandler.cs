/*
 * Starts AppsFlyer once age consent is given, and turns its tracking on or off as analytics
 * consent changes. Start subscribes to the GDPR consent events and initialises at once if age
 * consent already holds.
 */
using UnityEngine;

namespace PriroMex
{
    public class AppsflyerHandler : Essential<AppsflyerHandler>
    {
        const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

        bool inited;

        private void Start()
        {
            GDPR.onAgeConsentChanged.AddListener(OnAgeConsentChanged);
            GDPR.onAnalyticsConsentChanged.AddListener(OnAnalyticsConsentChanged);

            if (GDPR.ageConsent)
            {
                AppsflyerInit();
            }
        }

        void AppsflyerInit()
        {
            AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
            AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
            AppsFlyer.init(APPSFLYER_DEV_KEY, "AppsFlyerTrackerCallbacks");
            inited = true;
        }

        void OnAnalyticsConsentChanged(bool newVal)
        {
            // Passes true to stopTracking when consent is withdrawn and false when it is granted.
            if (newVal)
                AppsFlyer.stopTracking(false);
            else
                AppsFlyer.stopTracking(true);
        }

        void OnAgeConsentChanged(bool newVal)
        {
            // Only a grant of age consent has an effect; initialising then also needs analytics
            // consent, and without it tracking is stopped.
            if (newVal)
            {
                if (GDPR.analyticsConsent)
                {
                    AppsflyerInit();
                    inited = true;
                    AppsFlyer.stopTracking(false);
                }
                else
                {
                    AppsFlyer.stopTracking(true);
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
        }

        static void LogRevenue(string productId, string sku, int quantity, double amount, string currency, string receipt)
        {

        }

        static void LogRevenueDebug(string productId, string sku, int quantity, double amount, string currency, string receipt)
        {

        }
    }
}
