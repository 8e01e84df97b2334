using UnityEngine;

namespace PriroMex
{
    /// <summary>
    /// The save helper over PlayerPrefs. Keys are used exactly as given. Every write is saved at
    /// once, so progress survives the app being killed.
    /// </summary>
    public static class Data
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Gives "" when nothing is saved under the key.
        /// </summary>
        public static string LoadString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static void SaveString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Gives 0 when nothing is saved under the key.
        /// </summary>
        public static int LoadInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        public static int LoadInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Flags are stored as ints: 1 is true, 0 is false; any other non-zero value reads true.
        /// </summary>
        public static bool LoadBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SaveBool(string key, bool value)
        {
            SaveInt(key, value ? 1 : 0);
        }

        /// <summary>
        /// Deletes every saved value, this game's and any other.
        /// </summary>
        public static void Reset()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
