// Stands in for the AppsFlyer attribution SDK: it keeps what it was told and logs each call.
using UnityEngine;

public static class AppsFlyer
{
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool IsInitialized { get; private set; }
    public static bool IsTrackingStopped { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: setAppsFlyerKey " + key);
        DevKey = key;
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: setAppID " + appId);
        AppId = appId;
    }

    public static void init(string devKey, string callbackObjectName)
    {
        Debug.Log("AppsFlyer: init " + devKey + " " + callbackObjectName);
        DevKey = devKey;
        IsInitialized = true;
    }

    public static void stopTracking(bool isTrackingStopped)
    {
        Debug.Log("AppsFlyer: stopTracking " + isTrackingStopped);
        IsTrackingStopped = isTrackingStopped;
    }
}
