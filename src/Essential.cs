using UnityEngine;

namespace PriroMex
{
    /// <summary>
    /// A singleton that lives on its own system object for the whole run. TapCar.SetupEssentials
    /// calls Setup once for each closed Essential&lt;T&gt; before the first scene loads.
    /// </summary>
    public abstract class Essential<T> : Singleton<T> where T : Essential<T>
    {
        /// <summary>
        /// Creates the object "SYSTEM_OBJECT " + T's name with the component T, kept across scene
        /// loads. Does nothing while an instance is alive, so a second call makes no copy.
        /// </summary>
        public static void Setup()
        {
            if (instance != null)
            {
                return;
            }

            GameObject systemObject = new GameObject("SYSTEM_OBJECT " + typeof(T).Name);
            DontDestroyOnLoad(systemObject);
            // AddComponent runs T's Awake at once, since no scene is loading at boot.
            systemObject.AddComponent<T>();
        }
    }
}
