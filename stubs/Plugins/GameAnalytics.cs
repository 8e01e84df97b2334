// Stands in for the GameAnalytics SDK: events go to the log; remote configs come from the
// service's Command Center, which is ready only once a remote config has been set.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static readonly Dictionary<string, string> remoteConfigs = new Dictionary<string, string>();

        /// <summary>Stand-in only: the service hands down a remote config value.</summary>
        public static void SetRemoteConfig(string key, string value)
        {
            remoteConfigs[key] = value;
        }

        public static bool IsCommandCenterReady()
        {
            return remoteConfigs.Count > 0;
        }

        public static string GetRemoteConfigsValueAsString(string key, string defaultValue)
        {
            return remoteConfigs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Debug.Log("GameAnalytics: progression " + status + " " + progression01);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("GameAnalytics: resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: design " + eventName);
        }
    }
}
