// Stands in for UnityEngine.SceneManagement: LoadScene builds a scene by running the action the host
// registered for its name (HostLoop.RegisterScene), at the start of the next frame as Unity does. A
// scene's build index is its place in the order the host registered them (the first scene is 0).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> buildOrder = new List<string>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();

        internal static void Register(string name, Action load)
        {
            scenes[name] = load;
            scenes[Path.GetFileNameWithoutExtension(name)] = load;
            if (!buildOrder.Contains(name)) buildOrder.Add(name);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildOrder.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered by the host.");
                return;
            }
            LoadScene(buildOrder[sceneBuildIndex], mode);
        }

        /// <summary>
        /// The mode has no default here, unlike Unity's LoadScene(string), so every call must pass
        /// it.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(sceneName) && !scenes.ContainsKey(Path.GetFileNameWithoutExtension(sceneName)))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered by the host.");
                return;
            }
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        internal static void LoadPending()
        {
            KeyValuePair<string, LoadSceneMode>[] due = pending.ToArray();
            pending.Clear();
            foreach (KeyValuePair<string, LoadSceneMode> scene in due)
            {
                if (!scenes.TryGetValue(scene.Key, out Action load)) load = scenes[Path.GetFileNameWithoutExtension(scene.Key)];
                if (scene.Value == LoadSceneMode.Single) Engine.UnloadScene();
                Engine.HoldWake();
                try
                {
                    load();
                }
                finally
                {
                    Engine.ReleaseWake();
                }
            }
        }
    }
}
