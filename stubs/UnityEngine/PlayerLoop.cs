// Not a Unity API: the player loop of the engine stand-in (frames, messages, coroutines, invokes, destroys) for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6,
            OnApplicationPause = 7, OnApplicationQuit = 8;
        /// <summary>
        /// Only these nine messages are ever looked up. Unlike Unity, nothing here sends
        /// FixedUpdate, OnGUI, or collision and trigger callbacks, so scripts that rely on them get
        /// no call.
        /// </summary>
        static readonly string[] s_MessageNames =
            { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationPause", "OnApplicationQuit" };
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Name;
            public MethodInfo Method;
            public float Due, Rate;
            public bool Cancelled;
        }

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static int s_BuildingPrefab;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLevels = new List<KeyValuePair<string, AsyncOperation>>();
        static int s_Frame, s_MainThreadId = -1;
        static bool s_InStep, s_QuitRequested, s_QuitSent;
        static string s_DataFolder;

        // Folder holding Application.persistentDataPath ("persistent") and temporaryCachePath ("cache").
        public static string DataFolder
        {
            get { return s_DataFolder ?? (s_DataFolder = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn")); }
            set { s_DataFolder = value; }
        }

        public static string LastOpenedUrl { get; internal set; }
        public static bool QuitRequested { get { return s_QuitRequested; } }
        internal static bool IsLoadingLevel { get { return s_PendingLevels.Count > 0; } }
        internal static bool IsMainThread { get { return s_MainThreadId < 0 || s_MainThreadId == Thread.CurrentThread.ManagedThreadId; } }

        // One frame: level loads, Start, Update, coroutines, invokes, LateUpdate, destroys, end-of-frame coroutines.
        public static void Step(float deltaTime)
        {
            if (s_InStep) throw new InvalidOperationException("PlayerLoop.Step called from inside a frame.");
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            s_InStep = true;
            try
            {
                s_Frame++;
                Time.Advance(deltaTime);
                LoadPendingLevels();
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    if (b.m_Active && !b.m_Started) CallStart(b);
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (!b.m_Active) continue;
                    if (!b.m_Started) CallStart(b);
                    if (b.m_Active) Send(b, Update, null);
                }
                RunCoroutines(false);
                RunInvokes();
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    if (b.m_Active && b.m_Started) Send(b, LateUpdate, null);
                ProcessDestroys();
                RunCoroutines(true);
                ProcessDestroys();
            }
            finally
            {
                s_InStep = false;
            }
            Input.EndFrame();
            Time.EndFrame();
            if (s_QuitRequested && !s_QuitSent) SendQuit();
        }

        public static void RunFrames(int frames, float deltaTime)
        {
            for (int i = 0; i < frames && !s_QuitRequested; i++) Step(deltaTime);
        }

        // Frames until Application.Quit(); each frame takes at least deltaTime of wall clock.
        public static void Run(float deltaTime = 1f / 30f)
        {
            var clock = Stopwatch.StartNew();
            while (!s_QuitRequested)
            {
                TimeSpan start = clock.Elapsed;
                Step(deltaTime);
                double rest = deltaTime - (clock.Elapsed - start).TotalSeconds;
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Send(b, OnApplicationPause, new object[] { paused });
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        // A prefab: a GameObject (with what build adds) outside the scene, no messages; Instantiate puts copies in the scene.
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            s_BuildingPrefab++;
            try
            {
                var go = new GameObject(name);
                if (build != null) build(go);
                return go;
            }
            finally
            {
                s_BuildingPrefab--;
            }
        }

        // Destroys every scene object at once and clears coroutines, invokes, scenes, log callbacks, Time and the quit flag.
        public static void Reset()
        {
            // Objects made while the old ones go (a node parked in a pool, a view built in OnDestroy) go too.
            for (int pass = 0; pass < 8 && s_GameObjects.Exists(go => !go.m_Destroyed); pass++)
                foreach (GameObject go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && (go.transform.m_Parent == null || go.transform.m_Parent.gameObject.m_Destroyed)) DestroyGameObject(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Scenes.Clear();
            s_PendingLevels.Clear();
            Application.ResetState();
            Time.Reset();
            s_Frame = 0;
            s_InStep = s_QuitRequested = s_QuitSent = false;
            LastOpenedUrl = null;
        }

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
            if (!s_InStep && !s_QuitSent) SendQuit();
        }

        static void SendQuit()
        {
            s_QuitSent = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Send(b, OnApplicationQuit, null);
        }

        internal static AsyncOperation QueueLevel(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_PendingLevels.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        static void LoadPendingLevels()
        {
            var levels = s_PendingLevels.ToArray();
            s_PendingLevels.Clear();
            foreach (var level in levels)
            {
                try { s_Scenes[level.Key](); }
                catch (Exception e) { Debug.LogException(e); }
                level.Value.m_Progress = 1f;
                level.Value.m_IsDone = true;
            }
        }

        // ---- messages ----

        static MethodInfo[] Messages(Type type)
        {
            if (s_Messages.TryGetValue(type, out MethodInfo[] found)) return found;
            found = new MethodInfo[s_MessageNames.Length];
            for (int i = 0; i < found.Length; i++)
            {
                for (Type t = type; found[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        bool shape = i == OnApplicationPause ? ps.Length == 1 && ps[0].ParameterType == typeof(bool) : ps.Length == 0;
                        if (m.Name == s_MessageNames[i] && shape && !m.IsGenericMethodDefinition) { found[i] = m; break; }
                    }
            }
            s_Messages[type] = found;
            return found;
        }

        static void Send(MonoBehaviour b, int message, object[] args)
        {
            MethodInfo m = Messages(b.GetType())[message];
            if (m != null) Call(b, m, args);
        }

        // Invokes a method, logging (not throwing) what it throws.
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // First method with this name, most-derived class first, private included; one parameter only when a value is given.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                    if (ps.Length == 1 && value == null && !ps[0].ParameterType.IsValueType) none = none ?? m;
                    if (ps.Length == 0) none = m;
                }
                if (none != null) return none;
            }
            return null;
        }

        static void CallStart(MonoBehaviour b)
        {
            b.m_Started = true;
            // Unity runs a Start declared as returning IEnumerator as a coroutine. Here the
            // returned iterator is dropped, so the body of such a Start never runs.
            Send(b, Start, null);
        }

        // Brings a behaviour in line with its object's activation: Awake once when first active, then OnEnable/OnDisable.
        internal static void Refresh(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || b.m_Dying || go == null || go.m_IsAsset) return;
            MonoBehaviour mb = b as MonoBehaviour;
            if (!b.m_Awoken && go.activeInHierarchy)
            {
                b.m_Awoken = true;
                if (mb != null) Send(mb, Awake, null);
                if (b.m_Destroyed || b.m_Dying) return;
            }
            bool active = b.m_Awoken && b.m_Enabled && go.activeInHierarchy;
            if (active != b.m_Active)
            {
                b.m_Active = active;
                if (mb != null) Send(mb, active ? OnEnable : OnDisable, null);
            }
            if (mb != null && !go.activeInHierarchy) StopCoroutines(mb, null, null);
        }

        // Refreshes every behaviour of an object and its children (after SetActive, reparenting, Instantiate).
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) Refresh(b);
            foreach (Transform child in go.transform.m_Children.ToArray())
                Activate(child.gameObject);
        }

        // ---- destruction ----

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, all);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Dying) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                g.m_Dying = true;
                foreach (Component c in g.m_Components) c.m_Dying = true;
            }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is Behaviour b && b.m_Active)
                    {
                        b.m_Active = false;
                        if (b is MonoBehaviour mb) Send(mb, OnDisable, null);
                    }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, null, null);
                        CancelInvoke(mb, null);
                        if (mb.m_Awoken) Send(mb, OnDestroy, null);
                    }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed || c.m_Dying) return;
            c.m_Dying = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (c is Behaviour b && b.m_Active)
            {
                b.m_Active = false;
                if (mb != null) Send(mb, OnDisable, null);
            }
            if (mb != null)
            {
                StopCoroutines(mb, null, null);
                CancelInvoke(mb, null);
                if (mb.m_Awoken) Send(mb, OnDestroy, null);
                s_Behaviours.Remove(mb);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) Object.DestroyImmediate(o);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            GameObject go = owner.m_GameObject;
            if (owner.m_Destroyed || owner.m_Dying || go == null || go.m_IsAsset || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs a coroutine up to its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    End(c, false);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    End(c, true);
                    return;
                }
                object y = c.m_Routine.Current;
                c.m_YieldFrame = s_Frame;
                if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
                if (y is IEnumerator nested)
                {
                    y = StartCoroutine(c.m_Owner, nested, null);
                    if (c.m_Done) return;
                }
                if (y is Coroutine child)
                {
                    if (child.m_Finished) continue;
                    if (!child.m_Done) child.m_Waiter = c;
                }
                c.m_Wait = y;
                return;
            }
        }

        static void End(Coroutine c, bool finished)
        {
            c.m_Done = true;
            c.m_Finished = finished;
            s_Coroutines.Remove(c);
            Coroutine waiter = c.m_Waiter;
            if (finished && waiter != null && !waiter.m_Done && waiter.m_Wait == c)
            {
                waiter.m_Wait = null;
                Advance(waiter);
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || y is Coroutine || c.m_YieldFrame >= s_Frame) return false;
            if (y is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (y is WWW www) return www.isDone;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Advance(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, string method)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && (routine == null || c.m_Routine == routine) && (method == null || c.m_Method == method))
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            MethodInfo m = null;
            for (Type t = owner.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Declared))
                    if (mi.Name == name && mi.GetParameters().Length == 0) { m = mi; break; }
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new Invocation { Owner = owner, Name = name, Method = m, Due = Time.time + time, Rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.Cancelled) continue;
                if (inv.Owner.m_Destroyed) { inv.Cancelled = true; continue; }
                if (Time.time < inv.Due) continue;
                if (inv.Rate > 0f) inv.Due += inv.Rate;
                else inv.Cancelled = true;
                Call(inv.Owner, inv.Method, null);
            }
            s_Invokes.RemoveAll(inv => inv.Cancelled);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (Invocation inv in s_Invokes)
                if (inv.Owner == (object)owner && (name == null || inv.Name == name)) inv.Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Invocation inv in s_Invokes)
                if (!inv.Cancelled && inv.Owner == (object)owner && inv.Name == name) return true;
            return false;
        }
    }
}
