// Stands in for UnityEngine.PlayerPrefs: key/value settings kept in a file (PlayerPrefs.txt) under
// Application.persistentDataPath, one "type<TAB>key<TAB>value" line each, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        /// <summary>
        /// Unity keeps these values in the registry on Windows and in a plist on macOS, not in a
        /// text file under persistentDataPath.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            string key = Unescape(parts[1]);
                            if (parts[0] == "i") values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                            else if (parts[0] == "f") values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                            else values[key] = Unescape(parts[2]);
                        }
                    }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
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

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int n ? n.ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(v).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity writes preferences to disk only on Save or when the application quits, not on
            // every Set.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        /// <summary>
        /// Unity also has GetFloat(key), which defaults to 0; this stub needs the default value to
        /// be given.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }
}
