// Stands in for the engine's native core: the list of live objects, component creation, active state,
// Unity's messages (sent by reflection, looked up once per type), coroutines, Invoke, Instantiate's copy
// of an object tree, Destroy at the end of the frame, and the frame phases that HostLoop.RunFrame runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> ticking = new List<Component>();
        static int holdWake;
        static readonly List<GameObject> heldObjects = new List<GameObject>();
        static readonly HashSet<GameObject> heldSet = new HashSet<GameObject>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        // ---- messages, looked up once per type ----

        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnGUI, OnTransformParentChanged;
        }

        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        static Messages MessagesOf(Type t)
        {
            if (!messageCache.TryGetValue(t, out Messages m))
            {
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                    FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnDisable = FindMethod(t, "OnDisable", 0),
                    OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                    OnGUI = FindMethod(t, "OnGUI", 0), OnTransformParentChanged = FindMethod(t, "OnTransformParentChanged", 0)
                };
                messageCache[t] = m;
            }
            return m;
        }

        // the most derived method of that name taking the given number of parameters (-1: any count up to one)
        static MethodInfo FindMethod(Type t, string name, int parameters)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name + "/" + parameters);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type c = t; c != null && c != typeof(MonoBehaviour); c = c.BaseType)
            {
                foreach (MethodInfo mi in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (parameters >= 0 ? n == parameters : n <= 1) { found = mi; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void Send(MonoBehaviour mb, MethodInfo m)
        {
            object r = Call(m, mb, null);
            // Any message that returns an IEnumerator goes on as a coroutine here, Awake and
            // OnEnable as well as Start. Unity treats Start that way but not Awake or OnEnable.
            if (r is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, -1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Call(m, mb, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
        }

        // every script of the object with a method of that name (taking the value, or nothing) gets it
        internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, -1);
                if (m == null) continue;
                received = true;
                Call(m, mb, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- objects and components ----

        internal static int buildingAsset;

        internal static void Register(GameObject go)
        {
            if (buildingAsset > 0)
            {
                go.asset = true;
                return;
            }
            objects.Add(go);
            if (holdWake > 0)
            {
                heldObjects.Add(go);
                heldSet.Add(go);
            }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Animation || c is Rigidbody2D) ticking.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && rt != typeof(Transform) && go.GetComponent(rt) == null && !rt.IsAbstract) AddComponent(go, rt);
            }
            Component c = CreateComponent(go, type);
            if (c is MonoBehaviour mb && !heldSet.Contains(go) && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, MessagesOf(mb.GetType()).Awake);
            }
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabledValue && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, MessagesOf(mb.GetType()).OnEnable);
            }
            if (!mb.started && !mb.startQueued && !mb.destroyed)
            {
                mb.startQueued = true;
                pendingStart.Add(mb);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, MessagesOf(mb.GetType()).OnDisable);
            }
        }

        // the objects of a tree, parent first; activeOnly: only down the branches whose activeSelf is set
        static void CollectTree(GameObject go, List<GameObject> into, bool activeOnly)
        {
            into.Add(go);
            foreach (Transform c in go.transform.children.ToArray())
                if (!activeOnly || c.gameObject.activeSelfValue) CollectTree(c.gameObject, into, activeOnly);
        }

        static void Activate(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
        }

        // the branch below go that was active a moment ago gets OnDisable and loses its coroutines
        static void Deactivate(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Sleep(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            ActiveChanged(go, was);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || heldSet.Contains(go)) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void ParentChanged(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && g.activeInHierarchy)
                        Call(MessagesOf(mb.GetType()).OnTransformParentChanged, mb, null);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledValue == value) return;
            b.enabledValue = value;
            if (!(b is MonoBehaviour mb) || mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (value) Wake(mb);
            else if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, MessagesOf(mb.GetType()).OnDisable);
            }
        }

        // objects made while a scene loads or Instantiate copies a tree wait until all exist, then wake together
        internal static void HoldWake() { holdWake++; }

        internal static void ReleaseWake()
        {
            if (--holdWake > 0) return;
            GameObject[] made = heldObjects.ToArray();
            HashSet<GameObject> madeSet = new HashSet<GameObject>(heldSet);
            heldObjects.Clear();
            heldSet.Clear();
            foreach (GameObject go in made)
            {
                Transform p = go.transform.parentValue;
                if (!go.destroyed && (p == null || !madeSet.Contains(p.gameObject)) && go.activeInHierarchy) Activate(go);
            }
        }

        internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                into.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform t in go.transform.children)
            {
                CollectInChildren(t.gameObject, type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in objects)
                {
                    if (go.transform.parentValue != null || go.name != rootName || !go.activeInHierarchy) continue;
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.destroyed) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree, false);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) DestroyBehaviour(mb);
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                Transform t = go.transform;
                if (t.parentValue != null) t.parentValue.children.Remove(t);
                t.parentValue = null;
            }
            else if (obj is Transform tr)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.gameObject.activeInHierarchy) Sleep(mb);
                    DestroyBehaviour(mb);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyBehaviour(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            CancelInvoke(mb);
            if (mb.awoken) Send(mb, MessagesOf(mb.GetType()).OnDestroy);
            mb.destroyed = true;
            behaviours.Remove(mb);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (source == null) return original.CopyAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            HoldWake();
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component from && !(from is Transform)) FieldCopier.CopyFields(from, (Component)kv.Value, map);
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                if (parent != null) t.SetParent(parent, worldPositionStays);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            finally
            {
                ReleaseWake();
            }
            return original is Component ? map[original] : copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = CreateComponent(copy, c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabledValue;
                map[c] = cc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parentValue = ct;
                ct.children.Add(cg.transform);
            }
            return copy;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (co.done) break;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            object y = co.waitingOn;
            if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) return false;
            if (y is Coroutine other) return other.done;
            if (Time.frameCount < co.resumeFrame) return false;
            return !(y is WaitForSeconds) || Time.time >= co.resumeTime;
        }

        static void ResumeWhere(Predicate<Coroutine> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && ready(co)) Step(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner != owner) continue;
                if ((routine != null && co == routine) || (enumerator != null && co.routine == enumerator)
                    || (methodName != null && co.methodName == methodName))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner != owner) continue;
                co.done = true;
                coroutines.Remove(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            invokes.RemoveAll(i => i.owner == owner);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || Time.time < e.time) continue;
                invokes.Remove(e);
                if (e.owner.destroyed) continue;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(m, e.owner, null);
            }
        }

        // ---- the frame ----

        static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour[] due = pendingStart.FindAll(mb => mb.destroyed || mb.isActiveAndEnabled).ToArray();
                if (due.Length == 0) return;
                foreach (MonoBehaviour mb in due)
                {
                    pendingStart.Remove(mb);
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Send(mb, MessagesOf(mb.GetType()).Start);
                }
            }
        }

        static void SendToAll(Func<Messages, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.isActiveAndEnabled) continue;
                MethodInfo m = pick(MessagesOf(mb.GetType()));
                if (m != null) Call(m, mb, null);
            }
        }

        internal static void RunFrame()
        {
            Time.Advance();
            Input.NextFrame();
            SceneManagement.SceneManager.LoadPending();
            RunStarts();
            // FixedUpdate, the ticking of animations and bodies, and WaitForFixedUpdate
            // resumptions each happen once per frame here, stepped by Time.fixedDeltaTime. Unity
            // runs its fixed step zero or more times a frame, as the elapsed time requires.
            SendToAll(m => m.FixedUpdate);
            TickComponents(Time.fixedDeltaTime);
            ResumeWhere(co => co.waitingOn is WaitForFixedUpdate && Time.frameCount >= co.resumeFrame);
            RunStarts();
            SendToAll(m => m.Update);
            RunInvokes();
            ResumeWhere(Ready);
            SendToAll(m => m.LateUpdate);
            // OnGUI is sent once a frame here, while Unity sends it at least twice a frame, for
            // the layout and repaint events, and again for each input event.
            SendToAll(m => m.OnGUI);
            Coroutine[] endOfFrame = coroutines.FindAll(co => co.waitingOn is WaitForEndOfFrame).ToArray();
            foreach (Coroutine co in endOfFrame)
                if (!co.done) Step(co);
            ProcessDestroys();
        }

        static void TickComponents(float deltaTime)
        {
            ticking.RemoveAll(c => c.destroyed);
            foreach (Component c in ticking.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy) c.Tick(deltaTime);
        }

        static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> kv in pendingDestroy.ToArray())
            {
                if (kv.Value > Time.time) continue;
                pendingDestroy.Remove(kv);
                DestroyNow(kv.Key);
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken) Call(MessagesOf(mb.GetType()).OnApplicationQuit, mb, null);
        }

        // a scene change: everything not kept by DontDestroyOnLoad goes
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }
    }
}
