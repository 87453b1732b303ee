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
        class Crate : MonoBehaviour
        {
            public static int woken;
            public int apples;
            public Transform lid;

            void Awake() { woken++; }
        }

        [Fact]
        public void InstantiateCopiesTheTreeWithItsReferencesAndInactiveObjectsWaitToWake()
        {
            Crate.woken = 0;
            GameObject original = new GameObject("Crate");
            original.SetActive(false);
            GameObject lid = new GameObject("Lid");
            lid.transform.parent = original.transform;
            lid.transform.localPosition = new Vector3(0f, 1f, 0f);
            Crate crate = original.AddComponent<Crate>();
            crate.apples = 3;
            crate.lid = lid.transform;
            Assert.Equal(0, Crate.woken);
            original.SetActive(true);
            Assert.Equal(1, Crate.woken);

            Crate copy = Object.Instantiate(crate, new Vector3(5f, 0f, 0f), Quaternion.identity);
            Assert.Equal(2, Crate.woken);
            Assert.Equal(3, copy.apples);
            // A reference into the copied tree points at the copy.
            Assert.Same(copy.transform, copy.lid.parent);
            Assert.Equal(new Vector3(5f, 1f, 0f), copy.lid.position);

            // Destroying an object destroys its children, and nothing of the copy.
            Object.Destroy(original);
            HostLoop.RunFrame();
            Assert.True(lid == null);
            Assert.True(copy.lid != null);
            Object.DestroyImmediate(copy.gameObject);
        }
    }
}
