// The engine stand-in: Resources.Load, the assets the game loads by name from the output's
// Resources/ folder (EngineHost.ResourcesFolder): a TextAsset for a text file, an AudioClip for a
// sound file, or a prefab registered by the scene stand-in; TextAsset; and WWW, which reads a
// file:// address (there is no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".csv", ".xml" };
        static readonly string[] SoundExtensions = { ".wav" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.Ordinal);

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // The first of: text file, sound file, registered prefab, that is of the asked type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (Object asset in Candidates(path))
            {
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        static IEnumerable<Object> Candidates(string path)
        {
            string[] files = Directory.GetFiles(EngineHost.ResourcesFolder).Where(f => Path.GetFileNameWithoutExtension(f) == path).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            foreach (string file in files.Where(f => TextExtensions.Contains(Path.GetExtension(f))))
            {
                yield return Cached(file, () => new TextAsset(File.ReadAllText(file, Encoding.UTF8)) { name = path });
            }
            foreach (string file in files.Where(f => SoundExtensions.Contains(Path.GetExtension(f))))
            {
                yield return Cached(file, () => new AudioClip(path, AudioClip.WaveLength(file)));
            }
            if (EngineHost.prefabs.TryGetValue(path, out GameObject prefab))
            {
                yield return prefab;
            }
        }

        // The same file gives the same asset each time.
        static Object Cached(string file, Func<Object> load)
        {
            string key = Path.GetFullPath(file);
            if (!loaded.TryGetValue(key, out Object asset))
            {
                asset = load();
                loaded[key] = asset;
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Reads a file:// address at once (the game asks for no other).
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            text = File.ReadAllText(new Uri(url).LocalPath, Encoding.UTF8);
        }

        public string text { get; }

        public bool isDone => true;

        public override bool keepWaiting => false;
    }
}
