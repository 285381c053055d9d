// The heart of the headless engine stand-in: what Unity's player loop does for these scripts. It keeps the
// live objects, runs the lifecycle messages (Awake/OnEnable deferred while a scene is built, Start before the
// first Update, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Destroy and scene loads, on a simulated
// clock that the host steps in fixed frames. Host-facing: Reset, LoadScene, Step, RunFrames, RunSeconds,
// PrefabScope, SendToAll, FrameHooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Length of one simulated frame, in unscaled seconds.</summary>
        public static float FrameLength = 1f / 60f;
        /// <summary>Plug-in stand-ins (tweens, gestures) that tick once a frame, after coroutines and before LateUpdate.</summary>
        public static readonly List<Action> FrameHooks = new List<Action>();
        /// <summary>Called by Reset, so plug-in stand-ins can drop their state too.</summary>
        public static event Action Resetting;

        static readonly List<GameObject> liveObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<(string name, LoadSceneMode mode)> sceneLoads = new List<(string, LoadSceneMode)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Scene dontDestroyScene = new Scene { sceneName = "DontDestroyOnLoad", handle = -1 };
        static readonly object nextFrame = new object();
        static int building, prefabBuilding;
        static bool processingPending;
        static Scene buildingScene;
        static double time, unscaledTime;
        static long waits;
        internal static float levelLoadTime;

        internal static bool BuildingPrefab => prefabBuilding > 0;
        internal static Scene SceneForNewObjects => building > 0 ? buildingScene : SceneManager.GetActiveScene();

        // ---- Host API ----

        /// <summary>Destroys every object (with OnDisable/OnDestroy), drops coroutines, scenes and registered resources, and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (var go in liveObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            liveObjects.Clear(); behaviours.Clear(); pending.Clear(); coroutines.Clear(); destroyQueue.Clear(); sceneLoads.Clear();
            building = prefabBuilding = 0; processingPending = false;
            time = unscaledTime = 0; levelLoadTime = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Application.platform = RuntimePlatform.Android;
            SceneManager.Reset();
            Resources.Clear();
            FrameHooks.Clear();
            Resetting?.Invoke();
        }

        /// <summary>Objects made inside this scope are prefab templates: no lifecycle, not found by lookups.</summary>
        public static IDisposable PrefabScope() { prefabBuilding++; return new Scope(() => prefabBuilding--); }

        /// <summary>Loads a scene at once, running its Awake/OnEnable messages before returning.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => SceneManager.Build(name, mode);

        public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void RunSeconds(float seconds) => RunFrames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameLength)));

        /// <summary>Sends a message (OnApplicationFocus, OnApplicationPause, …) to every active behaviour that has it.</summary>
        public static void SendToAll(string message, object value)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.enabledState) Message(mb, message, value);
        }

        /// <summary>One frame: Start, Update, coroutines, plug-in hooks, LateUpdate, end-of-frame coroutines, destroys, scene loads.</summary>
        public static void Step()
        {
            Time.frameCount++;
            unscaledTime += FrameLength;
            time += FrameLength * Time.timeScale;
            // Each frame advances by exactly FrameLength of unscaled time, so deltaTime is always
            // FrameLength times timeScale, unlike Unity, where it follows the real time between
            // frames.
            Time.deltaTime = FrameLength * Time.timeScale;
            Time.unscaledTime = (float)unscaledTime;
            Time.time = (float)time;

            for (int i = 0; i < behaviours.Count; i++)
            {
                var mb = behaviours[i];
                if (mb.enabledState && !mb.started)
                {
                    mb.started = true;
                    if (Call(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            CallOnAll("Update");
            RunCoroutines(false);
            foreach (var hook in FrameHooks.ToArray()) Guard(hook);
            CallOnAll("LateUpdate");
            RunCoroutines(true);

            // Queued destroys run after the end-of-frame coroutines, whereas Unity destroys
            // objects after the current Update loop and before rendering, which comes before
            // WaitForEndOfFrame resumes.
            foreach (var entry in destroyQueue.ToArray())
                if (entry.due <= time) { destroyQueue.Remove(entry); DestroyNow(entry.obj); }
            while (sceneLoads.Count > 0)
            {
                var load = sceneLoads[0];
                sceneLoads.RemoveAt(0);
                SceneManager.Build(load.name, load.mode);
            }
        }

        // ---- Objects and lifecycle ----

        internal static IEnumerable<GameObject> LiveGameObjects() => liveObjects.ToArray();

        internal static void Register(GameObject go) { if (!go.isPrefab) liveObjects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            RegisterBehaviour(mb);
            if (!mb.queued) RefreshBehaviour(mb);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            if (mb.gameObject.isPrefab) return;
            behaviours.Add(mb);
            if (building > 0) { mb.queued = true; pending.Add(mb); }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (mb.destroyed || go.isPrefab || mb.queued) return;
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            bool enable = !mb.destroyed && go.activeInHierarchy && mb.enabled && mb.awoken;
            if (enable && !mb.enabledState) { mb.enabledState = true; Call(mb, "OnEnable", null); }
            else if (!enable && mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable", null); }
            if (!go.activeInHierarchy) StopAllCoroutines(mb);
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.isPrefab) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (var child in go.transform.children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void BuildScene(Scene scene, Action builder)
        {
            var previous = buildingScene;
            buildingScene = scene;
            building++;
            try { builder(); }
            finally { building--; buildingScene = previous; }
            levelLoadTime = Time.time;
            if (building == 0) RunPending();
        }

        static void RunPending()
        {
            if (processingPending) return;
            processingPending = true;
            for (int i = 0; i < pending.Count; i++)
            {
                pending[i].queued = false;
                RefreshBehaviour(pending[i]);
            }
            pending.Clear();
            processingPending = false;
        }

        internal static void RequestSceneLoad(string name, LoadSceneMode mode)
        {
            // While a scene is being built or its deferred Awake and OnEnable calls are running, a
            // requested load is built at once; otherwise it waits for the end of the current Step.
            // Unity's LoadScene instead always takes effect in the next frame.
            if (building > 0 || processingPending) SceneManager.Build(name, mode);
            else sceneLoads.Add((name, mode));
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object moves its whole root into the DontDestroyOnLoad scene, whereas Unity
            // only accepts root objects, or components on them, and warns for any other.
            if (go != null) go.transform.root.gameObject.sceneOf = dontDestroyScene;
        }

        internal static void DestroyAllForSingleLoad()
        {
            foreach (var go in liveObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.sceneOf.Equals(dontDestroyScene)) DestroyNow(go);
        }

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed) return;
            destroyQueue.Add((obj, time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable", null); }
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                go.transform.DetachForDestroy();
                foreach (var g in all)
                {
                    foreach (var c in g.components) Forget(c);
                    g.destroyed = true;
                    liveObjects.Remove(g);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.enabledState) { mb.enabledState = false; Call(mb, "OnDisable", null); }
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                Forget(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, all);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { behaviours.Remove(mb); pending.Remove(mb); StopAllCoroutines(mb); }
        }

        // ---- Messages ----

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        static object Call(object target, string name, object value)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void CallIfPresent(object target, string name) => Call(target, name, null);

        /// <summary>Calls a method by name as SendMessage does; false when the object has none.</summary>
        internal static bool Message(MonoBehaviour mb, string name, object value)
        {
            if (Find(mb.GetType(), name) == null) return false;
            Call(mb, name, value);
            return true;
        }

        static void CallOnAll(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.enabledState && mb.started && !mb.destroyed && Find(mb.GetType(), name) != null) Call(mb, name, null);
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb };
            c.stack.Add(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack[c.stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!moved)
                {
                    c.stack.RemoveAt(c.stack.Count - 1);
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.yieldFrame = Time.frameCount;
                c.waitSeq = ++waits;
                switch (y)
                {
                    case WaitForSeconds w: c.waitFor = w; c.resumeTime = time + w.seconds; return;
                    case WaitForEndOfFrame _: c.waitFor = y; return;
                    case Coroutine other: if (other.done) continue; c.waitFor = other; return;
                    case IEnumerator nested: c.stack.Add(nested); continue;
                    default: c.waitFor = nextFrame; c.resumeTime = time; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            coroutines.Remove(c);
            foreach (var waiting in coroutines.Where(w => w.waitFor == c).ToArray()) Advance(waiting);
        }

        // As Unity's delayed calls: in the order the waits fall due, equal ones in the order they were made.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in endOfFrame ? coroutines.ToArray() : coroutines.OrderBy(c => c.resumeTime).ThenBy(c => c.waitSeq).ToArray())
            {
                if (c.done) continue;
                bool ready = endOfFrame
                    ? c.waitFor is WaitForEndOfFrame
                    : Time.frameCount > c.yieldFrame && (c.waitFor == nextFrame || (c.waitFor is WaitForSeconds && time >= c.resumeTime - 1e-6));
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine routine) { if (routine != null && routine.owner == mb) Finish(routine); }
        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines.Where(c => c.owner == mb).ToArray()) Finish(c);
        }

        sealed class Scope : IDisposable
        {
            readonly Action onDispose;
            public Scope(Action onDispose) { this.onDispose = onDispose; }
            public void Dispose() => onDispose();
        }
    }
}
