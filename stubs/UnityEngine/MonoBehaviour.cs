// Stands in for UnityEngine.MonoBehaviour: the base of game scripts. The engine loop (Engine.cs) sends it
// Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy; it runs coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;
        internal bool startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.CallForEnumerator(this, methodName, value);
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, null, routine, null); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, null, null, methodName); }
        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
    }
}
