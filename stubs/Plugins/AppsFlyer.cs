// Stands in for the AppsFlyer attribution SDK: it logs each call.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: setAppsFlyerKey " + key);
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: setAppID " + appId);
    }

    public static void init(string devKey, string callbackObjectName)
    {
        Debug.Log("AppsFlyer: init " + devKey + " " + callbackObjectName);
    }

    /// <summary>
    /// Nothing stops here. In the AppsFlyer SDK, stopTracking(true) halts the SDK's tracking.
    /// </summary>
    public static void stopTracking(bool isTrackingStopped)
    {
        Debug.Log("AppsFlyer: stopTracking " + isTrackingStopped);
    }
}
