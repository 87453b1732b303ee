// Stands in for UnityEngine.AssetBundle: a bundle file is a zip archive whose entries are its assets
// (entry names are the asset paths, scenes end in ".unity"); LoadAsset reads an entry as Resources
// would read a file (text/bytes, or a ".prefab.txt" prefab). A missing file answers null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            // A missing file gives null here with nothing logged, while Unity logs an error as it
            // returns null.
            if (!File.Exists(path)) return null;
            // Loading the same file twice gives a second bundle here, while Unity refuses a bundle
            // whose files are already loaded from another, logs an error and returns null.
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (Stream s = e.Open())
                        using (MemoryStream m = new MemoryStream())
                        {
                            s.CopyTo(m);
                            bundle.entries[e.FullName] = m.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
                return null;
            }
            return bundle;
        }

        public bool isStreamedSceneAssetBundle
        {
            get
            {
                foreach (string n in entries.Keys) if (!n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) return false;
                return entries.Count > 0;
            }
        }

        // the assets' paths in lower case, as Unity reports them: a prefab "x.prefab.txt" is "x.prefab"
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (string n in entries.Keys)
            {
                if (n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) continue;
                string asset = n.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase) ? n.Substring(0, n.Length - ".txt".Length) : n;
                names.Add(asset.ToLowerInvariant());
            }
            return names.ToArray();
        }

        public string[] GetAllScenePaths()
        {
            List<string> names = new List<string>();
            foreach (string n in entries.Keys) if (n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) names.Add(n);
            return names.ToArray();
        }

        public bool Contains(string name) { return Find(name) != null; }

        // the entry an asset name means: its path, with or without extension, or its bare file name
        string Find(string name)
        {
            foreach (string entry in entries.Keys)
            {
                string bare = entry.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase) ? entry.Substring(0, entry.Length - ".prefab.txt".Length) : entry;
                if (string.Equals(entry, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(bare, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(bare, null), Path.ChangeExtension(name, null), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(bare), name, StringComparison.OrdinalIgnoreCase)) return entry;
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            if (loadedAssets.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = null;
            string entry = Find(name);
            if (entry == null) return null;
            bool isPrefab = entry.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase);
            // Only two kinds of load work here: prefabs as a GameObject or one of its components,
            // and other entries as TextAsset. Any other type, such as Texture2D, gives null, where
            // Unity returns the asset of that type stored in the bundle.
            if (isPrefab && (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)))
            {
                string[] lines = System.Text.Encoding.UTF8.GetString(entries[entry]).Replace("\r", "").Split('\n');
                GameObject go = PrefabText.Build(lines, this.name + ":" + entry);
                asset = go == null || !typeof(Component).IsAssignableFrom(type) ? (Object)go : go.GetComponent(type);
            }
            else if (!isPrefab && (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)))
                asset = new TextAsset(entries[entry]) { name = Path.GetFileNameWithoutExtension(entry) };
            if (asset != null) loadedAssets[key] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in loadedAssets.Values) Engine.DestroyNow(o);
            loadedAssets.Clear();
            entries.Clear();
        }
    }
}
