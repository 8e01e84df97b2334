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
        static readonly string[] TextExtensions = { ".txt", ".csv", ".xml", ".json" };
        static readonly string[] SoundExtensions = { ".wav", ".ogg", ".mp3" };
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
            string directory = Path.Combine(EngineHost.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            string baseName = Path.GetFileName(path);
            string[] files = Directory.Exists(directory)
                ? Directory.GetFiles(directory).Where(f => Path.GetFileNameWithoutExtension(f) == baseName).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
            foreach (string file in files.Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
            {
                yield return Cached(file, () => new TextAsset(File.ReadAllText(file, Encoding.UTF8)) { name = baseName });
            }
            foreach (string file in files.Where(f => SoundExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
            {
                yield return Cached(file, () => new AudioClip(baseName, AudioClip.WaveLength(file)));
            }
            if (EngineHost.prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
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
        readonly string content;

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text => content;

        public byte[] bytes => Encoding.UTF8.GetBytes(content);

        public override string ToString()
        {
            return content;
        }
    }

    // Reads a file:// address at once; any other address fails, as without a network.
    public class WWW : CustomYieldInstruction
    {
        readonly string content = "";

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("no network in the stand-in");
                }
                content = File.ReadAllText(new Uri(url).LocalPath, Encoding.UTF8);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is UriFormatException)
            {
                error = e.Message;
            }
        }

        public string url { get; }

        public string text => content;

        public string error { get; }

        public bool isDone => true;

        public override bool keepWaiting => false;
    }
}
