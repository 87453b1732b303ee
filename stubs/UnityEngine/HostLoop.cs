// The host's side of the engine (Unity's player loop, which no registry serves): the start registers the
// scenes it can build and calls RunFrame in a loop; each call advances Time by one step and runs Start,
// FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines and the pending Destroys.
using System;

namespace UnityEngine
{
    public static class HostLoop
    {
        public static void RunFrame() { Engine.RunFrame(); }

        public static void RegisterScene(string name, Action load) { SceneManagement.SceneManager.Register(name, load); }
    }
}
