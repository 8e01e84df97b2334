using System;
using System.Globalization;
using System.Reflection;
using GameAnalyticsSDK;

namespace PriroMex
{
    /// <summary>
    /// Hands the game's events to GameAnalytics and reads its remote config, falling back to
    /// GameConfig's constants.
    /// </summary>
    public static class Analytics
    {
        public static void SendProgressionEvent(GAProgressionStatus status, string progression)
        {
            GameAnalytics.NewProgressionEvent(status, progression);
        }

        public static void SendResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
        }

        public static void SendDesignEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }

        /// <summary>
        /// An ad setting such as "ad_first"; see GetConfigValuesByKey.
        /// </summary>
        public static long GetAdsValuesByKey(string key)
        {
            return GetConfigValuesByKey(key);
        }

        /// <summary>
        /// The remote config value for the key. When it is not set, or is not a number, the
        /// GameConfig constant named by the key in capitals is used ("rate_frequency" gives
        /// RATE_FREQUENCY); a key with neither gives 0.
        /// </summary>
        public static long GetConfigValuesByKey(string key)
        {
            FieldInfo field = typeof(GameConfig).GetField(key.ToUpperInvariant());
            long fallback = field != null ? Convert.ToInt64(field.GetValue(null)) : 0;
            long value;
            string remote = GameAnalytics.GetRemoteConfigsValueAsString(key, fallback.ToString(CultureInfo.InvariantCulture));
            return long.TryParse(remote, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}
