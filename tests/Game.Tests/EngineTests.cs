using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is one global loop, as Unity's is: tests that run frames must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class EngineTests
    {
        static readonly List<string> log = new List<string>();
        static int firstFrame;

        class Recorder : MonoBehaviour
        {
            void Awake() { log.Add("Awake"); }
            void OnEnable() { log.Add("OnEnable"); }
            void Start() { log.Add("Start"); StartCoroutine(Steps()); }
            void Update() { log.Add("Update " + (Time.frameCount - firstFrame)); }
            void OnDisable() { log.Add("OnDisable"); }
            void OnDestroy() { log.Add("OnDestroy"); }

            IEnumerator Steps()
            {
                log.Add("step 1");
                yield return null;
                log.Add("step 2");
                yield return Nested();
                log.Add("step 4");
            }

            IEnumerator Nested()
            {
                yield return new WaitForEndOfFrame();
                log.Add("step 3");
            }
        }

        [Fact]
        public void MonoBehaviourGetsMessagesAndCoroutineStepsInUnityOrder()
        {
            log.Clear();
            firstFrame = Time.frameCount + 1;
            GameObject go = new GameObject("recorder");
            go.AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, log);

            HostLoop.RunFrame();
            HostLoop.RunFrame();
            Object.Destroy(go);
            Assert.True(go != null);
            HostLoop.RunFrame();

            Assert.True(go == null);
            Assert.Equal(new[]
            {
                "Awake", "OnEnable", "Start", "step 1", "Update 0",
                "Update 1", "step 2", "step 3", "step 4",
                "Update 2", "OnDisable", "OnDestroy"
            }, log);
        }
    }
}
