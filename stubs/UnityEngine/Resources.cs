// Stands in for UnityEngine.Resources and TextAsset: assets read from a Resources folder on disk
// (environment variable UNITY_RESOURCES_PATH, else "Resources" beside the program). A path names a file
// without its extension: any file is a TextAsset (text and bytes); "<path>.prefab.txt" is a prefab
// GameObject (see PrefabText.cs). A missing asset answers null. Loaded assets are kept, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { this.data = data; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "Resources") : p;
            }
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Root, path.Replace('\\', '/').TrimStart('/'));
            string key = file + "|" + systemTypeInstance.FullName;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = LoadFile(file, systemTypeInstance);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        // an asset from the files beside "file" (a path without extension), as the type asks
        internal static Object LoadFile(string file, Type type)
        {
            string dir = Path.GetDirectoryName(file);
            string name = Path.GetFileName(file);
            if (!Directory.Exists(dir)) return null;
            string prefab = Path.Combine(dir, name + ".prefab.txt");
            bool wantsPrefab = type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab && File.Exists(prefab))
            {
                GameObject go = PrefabText.Build(File.ReadAllLines(prefab), prefab);
                if (go == null || type == typeof(GameObject) || type == typeof(Object)) return go;
                return go.GetComponent(type);
            }
            if (type != typeof(Object) && !typeof(TextAsset).IsAssignableFrom(type)) return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".prefab.txt", StringComparison.Ordinal) || Path.GetFileNameWithoutExtension(f) != name) continue;
                return new TextAsset(File.ReadAllBytes(f)) { name = name };
            }
            return null;
        }
    }
}
