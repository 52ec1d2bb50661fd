// Stand-in for Unity's asset loading and saved preferences: Resources reads the Resources folder, art that the tree
// does not hold comes back as a blank placeholder, PlayerPrefs lives in a file, WWW reads file:// paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        /// <summary>The file under the Resources folder for a path given without its extension (or with it).</summary>
        internal static string FindFile(string path)
        {
            string full = Path.Combine(Simulation.ResourcesPath, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileName(f) == file || Path.GetFileNameWithoutExtension(f) == file);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == typeof(Object) && file != null))
                return file == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            // Any GameObject path gives a new object, even when no file is found, unlike Unity,
            // which returns null for an asset it cannot find.
            if (systemTypeInstance == typeof(GameObject)) return LoadModel(path, file);
            // Textures always come back as a blank 64 by 64 placeholder named by the path, whether
            // or not a file exists, where Unity would load the image or return null.
            if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                return new Placeholder2D(path);
            if (systemTypeInstance == typeof(Object)) return null;
            // Any other requested type is created empty and named by the path, even with no file
            // behind it, unlike Unity, which returns null for a missing asset.
            Object art = (Object)Activator.CreateInstance(systemTypeInstance, true);
            art.name = path;
            return art;
        }

        /// <summary>A model placeholder: a text file of "clip length" lines gives its animation clips.</summary>
        private static GameObject LoadModel(string path, string file)
        {
            GameObject go = new GameObject(Path.GetFileName(path), true);
            if (file != null)
            {
                Animation anim = go.AddComponent<Animation>();
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2) anim.AddClip(parts[0], float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return go;
        }

        /// <summary>
        /// Nothing is released here, where Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { readyFrame = Time.frameCount }; }

        private sealed class Placeholder2D : Texture2D
        {
            public Placeholder2D(string path) : base(64, 64, TextureFormat.RGBA32, false) { name = path; }
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// The bytes are ignored and the bundle holds no assets, unlike Unity, which reads the
        /// bundle from the given data.
        /// </summary>
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest { readyFrame = Time.frameCount + 1, assetBundle = new AssetBundle { name = "AssetBundle" } };
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>Reads file:// urls at once; other urls fail (there is no network here).</summary>
    public class WWW : IDisposable
    {
        private readonly byte[] data;

        /// <summary>
        /// The file is read at once, in the constructor, and every non-file url fails, where
        /// Unity's WWW downloads asynchronously and fetches network urls.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            const string scheme = "file://";
            if (url.StartsWith(scheme) && File.Exists(url.Substring(scheme.Length)))
                data = File.ReadAllBytes(url.Substring(scheme.Length));
            else
                error = "Couldn't open file " + url;
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public AssetBundle assetBundle { get { return data == null ? null : new AssetBundle { name = url }; } }
        public void Dispose() { }
    }

    /// <summary>Saved preferences: a file under Application.persistentDataPath, written by Save().</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Simulation.DataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) Reload();
                return values;
            }
        }

        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static void Save()
        {
            Directory.CreateDirectory(Simulation.DataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)), Encoding.UTF8);
        }
    }
}
