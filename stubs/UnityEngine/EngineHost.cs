// Stand-in for Unity's player loop (UnityEngine): the host's API, the frame loop, the life cycle of behaviours, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();     // their behaviours, creation order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<GameObject> built = new List<GameObject>();
        static int buildDepth, prefabDepth;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static string activeScene = "";
        internal static bool inFrame, inEndOfFrame;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrameStart = -1;
        const double FrameSeconds = 1.0 / 60;

        // ================= host API =================

        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject root in Roots()) DestroyNow(root);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            built.Clear();
            buildDepth = prefabDepth = 0;
            pendingScene = null;
            pendingOps.Clear();
            activeScene = "";
            lastFrameStart = -1;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            EventSystem.current = null;
            EventSystem.pointerOverUI = false;
            AssetBundle.UnloadAllAssetBundles(true);
            Application.HostReset(persistentDataPath);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (lastFrameStart >= 0 && now - lastFrameStart < FrameSeconds)
            {
                Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds - (now - lastFrameStart)));
                now = clock.Elapsed.TotalSeconds;
            }
            float dt = lastFrameStart < 0 ? (float)FrameSeconds : (float)Math.Min(now - lastFrameStart, 0.333);
            lastFrameStart = now;
            Time.BeginFrame(dt);
            Input.BeginFrame();
            inFrame = true;
            try
            {
                RunStarts();
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
                {
                    Time.BeginFixed();
                    RunPhase(Message.FixedUpdate);
                    Time.EndFixed();
                }
                RunPhase(Message.Update);
                RunCoroutines(false);
                RunPhase(Message.LateUpdate);
                GUI.BeginFrame();
                RunPhase(Message.OnGUI);
                GUI.EndFrame();
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                RunDestroys();
            }
            finally
            {
                inFrame = inEndOfFrame = false;
                Input.EndFrame();
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                DoLoadScene(name);
            }
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Wait(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do Frame(); while (clock.Elapsed.TotalSeconds < end);
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                Frame();
            }
            return true;
        }

        public static void Click(GameObject go) => EventSystem.HostPointer(go, PointerAction.Click);
        public static void PointerDown(GameObject go) => EventSystem.HostPointer(go, PointerAction.Down);
        public static void PointerUp(GameObject go) => EventSystem.HostPointer(go, PointerAction.Up);
        public static void PointerEnter(GameObject go) => EventSystem.HostPointer(go, PointerAction.Enter);
        public static void PointerExit(GameObject go) => EventSystem.HostPointer(go, PointerAction.Exit);

        // Every loaded object, active or not, by name or by a path of names ("Canvas/Panel/Button").
        public static GameObject FindAny(string nameOrPath) => GameObject.Search(nameOrPath, true);

        public static List<GameObject> Roots()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in objects)
                if (!go.destroyed && go.transform.parent == null) roots.Add(go);
            return roots;
        }

        public static void ApplicationPause(bool paused) => SendToAll(Message.OnApplicationPause, paused);
        public static void ApplicationQuit() => SendToAll(Message.OnApplicationQuit);

        // A template outside the scene (no life cycle, not found, kept across scene loads); Instantiate it.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { return build(); }
            finally { prefabDepth--; }
        }

        // ================= objects and life cycle =================

        internal static void OnCreated(GameObject go)
        {
            if (prefabDepth > 0) { go.isPrefab = true; return; }
            objects.Add(go);
            if (buildDepth > 0) built.Add(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is Behaviour b && !c.gameObject.isPrefab)
            {
                behaviours.Add(b);
                Sync(b);
            }
        }

        // Scene loads, Instantiate: Awake/OnEnable wait until the whole build is done.
        internal static void BeginBuild() => buildDepth++;
        internal static void EndBuild()
        {
            if (--buildDepth > 0) return;
            GameObject[] made = built.ToArray();
            built.Clear();
            foreach (GameObject go in made) SyncObject(go);
            foreach (GameObject go in objects.ToArray()) SyncObject(go);
        }

        internal static void RefreshTree(Transform t)
        {
            if (buildDepth > 0 || t.gameObject.isPrefab) return;
            SyncObject(t.gameObject);
            foreach (Transform child in t.children.ToArray()) RefreshTree(child);
        }

        static void SyncObject(GameObject go)
        {
            if (go.destroyed || go.isPrefab) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) Sync(b);
        }

        // Brings one behaviour's Awake/OnEnable/OnDisable up to its object's state.
        internal static void Sync(Behaviour b)
        {
            if (buildDepth > 0 || b.destroyed || b.gameObject.isPrefab) return;
            GameObject go = b.gameObject;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, Message.Awake);
                if (b.destroyed) return;
            }
            bool want = b.enabled && go.activeInHierarchy && !go.destroyed;
            if (want && !b.live)
            {
                b.live = true;
                Call(b, Message.OnEnable);
            }
            else if (!want && b.live)
            {
                b.live = false;
                Call(b, Message.OnDisable);
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        // ================= destruction =================

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            var due = new List<Object>();
            for (int i = 0; i < destroyQueue.Count; i++)
                if (destroyQueue[i].time <= Time.time) { due.Add(destroyQueue[i].obj); destroyQueue.RemoveAt(i--); }
            foreach (Object o in due) if (o) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform) { Debug.LogError("Destroying the Transform of '" + obj.name + "' is not permitted."); return; }
            if (obj is Component c)
            {
                if (c is Behaviour b) { Disable(b); EndBehaviour(b); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = new List<GameObject>();
            Gather(root.transform, tree);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b) Disable(b);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b) EndBehaviour(b);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            root.transform.parentT?.children.Remove(root.transform);
        }

        static void Gather(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform c in t.children) Gather(c, into);
        }

        static void Disable(Behaviour b)
        {
            if (!b.live) return;
            b.live = false;
            Call(b, Message.OnDisable);
        }

        static void EndBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            if (b.awoken && !b.destroyed) Call(b, Message.OnDestroy);
            b.destroyed = true;
            behaviours.Remove(b);
        }

        // ================= scenes =================

        internal static AsyncOperation LoadScene(string name, bool async)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings " +
                    "or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pendingOps.Add(op);
            // The async flag changes nothing here. Both kinds of load run after the current frame,
            // or at once outside a frame, and then mark every pending operation done. Unity's
            // asynchronous load instead runs over later frames.
            if (inFrame) pendingScene = name;
            else DoLoadScene(name);
            return op;
        }

        static void DoLoadScene(string name)
        {
            foreach (GameObject root in Roots())
                if (!root.keepOnLoad) DestroyNow(root);
            activeScene = name;
            BeginBuild();
            try { scenes[name](); }
            finally { EndBuild(); }
            foreach (AsyncOperation op in pendingOps) op.isDone = true;
            pendingOps.Clear();
        }

        // ================= frame phases =================

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                    if (b.live && !b.started && !b.destroyed)
                    {
                        b.started = any = true;
                        Call(b, Message.Start);
                    }
            }
        }

        static void RunPhase(Message m)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed) Call(b, m);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready(endOfFrame)) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        static void SendToAll(Message m, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, m, args);
        }

        // ================= messages found by name (private ones too) =================

        enum Message { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit }
        static readonly string[] MessageNames = Enum.GetNames(typeof(Message));
        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            if (methodCache.TryGetValue(type, out MethodInfo[] found)) return found;
            found = new MethodInfo[MessageNames.Length];
            for (int i = 0; i < found.Length; i++)
            {
                int arity = i == (int)Message.OnApplicationPause ? 1 : 0;
                for (Type t = type; found[i] == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == MessageNames[i] && m.GetParameters().Length == arity) { found[i] = m; break; }
            }
            return methodCache[type] = found;
        }

        static void Call(Behaviour b, Message m, params object[] args)
        {
            MethodInfo method = Methods(b.GetType())[(int)m];
            if (method == null) return;
            try
            {
                object result = method.Invoke(b, args.Length == 0 ? null : args);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake and Update included; Unity accepts this for Start but not for Awake or
                // Update.
                if (result is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
