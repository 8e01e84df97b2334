using System;
using System.Globalization;
using System.Reflection;
using GameAnalyticsSDK;
using UnityEngine;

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
            return GetRemoteValue(key);
        }

        /// <summary>
        /// The remote config value for the key. When it is not set, or is not a number, the
        /// GameConfig constant named by the key in capitals is used ("rate_frequency" gives
        /// RATE_FREQUENCY); a key with neither gives 0.
        /// </summary>
        public static long GetConfigValuesByKey(string key)
        {
            return GetRemoteValue(key);
        }

        private static long GetRemoteValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return 0;
            }

            long fallback = GetDefaultValue(key);
            string value = GameAnalytics.GetRemoteConfigsValueAsString(key, fallback.ToString(CultureInfo.InvariantCulture));
            if (string.IsNullOrEmpty(value))
            {
                return fallback;
            }

            long result;
            if (long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            // A remote value such as "4.0" counts as its whole part.
            double number;
            if (double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && number >= long.MinValue && number <= long.MaxValue)
            {
                return (long)number;
            }

            Debug.LogWarning("Analytics: remote config " + key + " is not a number: " + value);
            return fallback;
        }

        /// <summary>
        /// Reads GameConfig's public numeric constant of the key's name in capitals, or 0.
        /// </summary>
        private static long GetDefaultValue(string key)
        {
            FieldInfo field = typeof(GameConfig).GetField(key.ToUpperInvariant(), BindingFlags.Public | BindingFlags.Static);
            if (field == null || !field.IsLiteral)
            {
                return 0;
            }

            object value = field.GetRawConstantValue();
            if (value is string || value is bool || value is char)
            {
                return 0;
            }

            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is OverflowException)
            {
                return 0;
            }
        }
    }
}
