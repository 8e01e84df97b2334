// The engine stand-in: PlayerPrefs, the saved key and value store, kept in the file that the host
// names with EngineHost.SetPrefsFile (one line a key: key, type (int or string) and value,
// tab-separated, with \\, \t, \n and \r escaped), read then and written by Save. Without a file it
// lives in memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, KeyValuePair<string, string>> values = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.Ordinal);
        static readonly string[] Types = { "int", "string" };
        static string file;

        internal static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path))
            {
                Save();
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && Types.Contains(parts[1]))
                {
                    values[Unescape(parts[0])] = new KeyValuePair<string, string>(parts[1], Unescape(parts[2]));
                }
                else if (line.Length > 0)
                {
                    Debug.LogWarning("PlayerPrefs: skipped a bad line in " + path);
                }
            }
        }

        /// <summary>
        /// Changes reach the file here only through Save, whereas the engine also writes its prefs
        /// when the application quits, so here any change made after the last Save is lost when the
        /// process ends.
        /// </summary>
        public static void Save()
        {
            if (file == null)
            {
                return;
            }
            var text = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<string, string>> entry in values.OrderBy(e => e.Key, StringComparer.Ordinal))
            {
                text.Append(Escape(entry.Key)).Append('\t').Append(entry.Value.Key).Append('\t').Append(Escape(entry.Value.Value)).Append('\n');
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(directory);
            string temporary = file + ".tmp";
            File.WriteAllText(temporary, text.ToString(), new UTF8Encoding(false));
            File.Move(temporary, file, true);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, "int", out string text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = new KeyValuePair<string, string>("int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string", out string text) ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = new KeyValuePair<string, string>("string", value);
        }

        // A key stored with another type reads as missing, as in the engine.
        static bool Get(string key, string type, out string text)
        {
            text = null;
            if (values.TryGetValue(key, out KeyValuePair<string, string> entry) && entry.Key == type)
            {
                text = entry.Value;
                return true;
            }
            return false;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    result.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }
    }
}
