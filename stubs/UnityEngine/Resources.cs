// Stand-in for the Unity engine: Resources, reading the game's src/Resources folder copied next to the build.
// "Texts/Data/Leveling.json" is the text file Texts/Data/Leveling.json.txt; "GUI/X/Panel" is the prefab
// GUI/X/Panel.prefab (JSON, see PrefabLoader); a .png is a blank Texture2D and a .wav a blank AudioClip of that
// name, a .ttf a blank Font. A missing path gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0]) { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public byte[] bytes { get { return data; } }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm" };
        static readonly string[] textureExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };
        static readonly string[] fontExtensions = { ".ttf", ".otf", ".fontsettings" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string root;

        /// <summary>The folder that holds the resources: "Resources" next to the program unless the host sets it.</summary>
        public static string Root
        {
            get { return root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { root = value; loaded.Clear(); }
        }

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset != null) return asset;
            string file = FindFile(path);
            if (file == null) return null;
            asset = LoadFile(file, Path.GetFileName(path));
            if (asset != null) loaded[path] = asset;
            return asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return AsType(Load(path), systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return AsType(Load(path), typeof(T)) as T;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path.Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return new Object[0];
            var names = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(StripExtension)
                .Distinct()
                .OrderBy(n => n, StringComparer.Ordinal);
            return names.Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing here, unlike Unity, and is done at once.
            return new AsyncOperation { isDone = true };
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
                loaded.Remove(key);
        }

        internal static void UnloadAll()
        {
            loaded.Clear();
        }

        static Object AsType(Object asset, Type type)
        {
            if (asset == null || type == null) return asset;
            if (type.IsInstanceOfType(asset)) return asset;
            var go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static string StripExtension(string relative)
        {
            string ext = Path.GetExtension(relative).ToLowerInvariant();
            if (ext == ".prefab" || textExtensions.Contains(ext) || textureExtensions.Contains(ext) || audioExtensions.Contains(ext) || fontExtensions.Contains(ext) || ext == ".mat")
                return relative.Substring(0, relative.Length - ext.Length);
            return relative;
        }

        static string FindFile(string path)
        {
            string basePath = Path.Combine(Root, path);
            // The first existing extension in this order wins, whatever type is asked for; Unity's
            // typed Load picks the asset of that type among same-named files.
            foreach (var ext in new[] { ".prefab" }.Concat(textExtensions).Concat(textureExtensions).Concat(audioExtensions).Concat(fontExtensions).Concat(new[] { ".mat" }))
                if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        static Object LoadFile(string file, string name)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (ext == ".prefab") asset = PrefabLoader.Load(File.ReadAllText(file), name);
            else if (textExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllBytes(file));
            else if (textureExtensions.Contains(ext)) asset = new Texture2D(2, 2);
            else if (audioExtensions.Contains(ext)) asset = new AudioClip();
            else if (fontExtensions.Contains(ext)) asset = new Font();
            else asset = new Material((Shader)null);
            asset.name = name;
            return asset;
        }
    }
}
