// Stands in for the engine's Java bridge (AndroidJavaObject, AndroidJavaClass). Off Android it
// throws, as off a device. On Android, com.unity3d.player.UnityPlayer's currentActivity stands in
// for the app's Android side and its rewarded-video ad network.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                throw new Exception("JNI: no Java VM, not running on an Android device");
            }
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        internal virtual object Invoke(string methodName, object[] args)
        {
            throw new Exception("java.lang.NoSuchMethodError: " + methodName);
        }

        public void Dispose()
        {
        }
    }

    // The game asks only for com.unity3d.player.UnityPlayer's currentActivity.
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new UnityPlayerActivity();
        }
    }

    /// <summary>The app's activity and its ad network: one rewarded video can be loaded at a time.</summary>
    class UnityPlayerActivity : AndroidJavaObject
    {
        const string AdsObject = "SYSTEM_OBJECT Ads";

        static bool videoLoaded;

        internal override object Invoke(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "loadRewardVideo":
                    videoLoaded = true;
                    return null;
                case "hasRewardVideo":
                    return videoLoaded;
                case "showRewardVideo":
                    // The game shows a video only once hasRewardVideo says one is loaded; the next
                    // one loads at once. UnitySendMessage delivers on the engine's main thread, on
                    // a later frame.
                    EngineHost.RunLater(() =>
                    {
                        SendToAds("RewardedVideoShowShowSucceededEvent");
                        SendToAds("RewardedVideoAdRewardedEvent");
                        SendToAds("RewardedVideoAdClosedEvent");
                    });
                    return null;
                case "finshLevel":
                    Debug.Log("Activity: finshLevel " + string.Join(", ", args));
                    return null;
                default:
                    return base.Invoke(methodName, args);
            }
        }

        static void SendToAds(string message)
        {
            var target = GameObject.Find(AdsObject);
            if (target == null)
            {
                Debug.LogWarning("UnitySendMessage: object " + AdsObject + " not found");
                return;
            }
            target.SendMessage(message, "");
        }
    }
}
