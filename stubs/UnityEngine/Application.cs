// Stands in for UnityEngine.Application: paths of this machine (persistentDataPath moves with the
// environment variable UNITY_PERSISTENT_DATA_PATH), platform and version as plain values.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string persistentPath;

        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
                    Directory.CreateDirectory(p);
                    persistentPath = p;
                }
                return persistentPath;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        // the player sends OnApplicationQuit and ends
        public static void Quit()
        {
            Engine.Quit();
            Environment.Exit(0);
        }
        // nothing is rendered, so the shot is a blank image of the screen's size (times superSize)
        public static void CaptureScreenshot(string filename, int superSize = 0) { int k = Math.Max(1, superSize); File.WriteAllBytes(filename, new Texture2D(Screen.width * k, Screen.height * k).EncodeToPNG()); }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }
}
