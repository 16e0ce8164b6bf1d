// Stand-in for the Unity engine: the player loop that the host drives. It keeps the scene's objects and runs
// the lifecycle in Unity's order: Awake and OnEnable when a component becomes live, Start before its first
// Update, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, the destroy queue, then a pending
// scene load. Scenes are builds registered by the host under their names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal sealed class Invocation
        {
            internal readonly string method;
            internal float due;
            internal readonly float repeat;

            internal Invocation(string method, float due, float repeat)
            {
                this.method = method;
                this.due = due;
                this.repeat = repeat;
            }
        }

        sealed class Lifecycle
        {
            internal bool awake;
            internal bool enabled;
            internal bool started;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<Component, Lifecycle> states = new Dictionary<Component, Lifecycle>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> mainThreadQueue = new List<Action>();
        static List<Component> deferred;
        static string pendingLevel;
        static AsyncOperation pendingOperation;

        /// <summary>True while Resources builds a prefab asset: its objects stay out of the scene.</summary>
        internal static bool LoadingAsset;

        public static string LoadedLevel { get; private set; } = "";
        public static int LoadedLevelIndex { get; private set; }
        public static bool QuitRequested { get; private set; }

        /// <summary>Runs once per frame before Update: engine systems such as physics and tweens hook in here.</summary>
        public static event Action BeforeUpdate;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Loads a scene now: destroys the current scene's objects (not the DontDestroyOnLoad ones) and runs the build.</summary>
        public static void LoadLevel(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                DestroyNow(go);
            LoadedLevel = name;
            LoadedLevelIndex = scenes.Keys.ToList().IndexOf(name);
            Build(build);
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy && !go.destroyed)
                    foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                        foreach (var m in Messages.Find(c.GetType(), "OnLevelWasLoaded"))
                            Messages.Invoke(c, m, LoadedLevelIndex);
        }

        /// <summary>Creates objects with Awake held back until the build is done, as a scene's objects are deserialized before they wake.</summary>
        public static void Build(Action build)
        {
            bool outer = deferred == null;
            if (outer) deferred = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                if (outer)
                {
                    var list = deferred;
                    deferred = null;
                    foreach (var c in list)
                        if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
                }
            }
        }

        internal static void RequestLevel(string name, AsyncOperation operation)
        {
            pendingLevel = name;
            pendingOperation = operation;
        }

        /// <summary>Queues work for the main thread, run at the start of the next frame (plug-in callbacks).</summary>
        public static void RunOnMainThread(Action action)
        {
            lock (mainThreadQueue) mainThreadQueue.Add(action);
        }

        public static void Frame()
        {
            Time.Advance();
            List<Action> queued;
            lock (mainThreadQueue)
            {
                queued = mainThreadQueue.ToList();
                mainThreadQueue.Clear();
            }
            foreach (var a in queued) Guard(a);
            RunStarts();
            Physics2D.Step();
            BeforeUpdate?.Invoke();
            // Unity also calls FixedUpdate on its fixed timestep and OnGUI each frame; this loop
            // calls neither.
            foreach (var b in LiveBehaviours()) Call(b, "Update");
            foreach (var b in objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                RunInvokes(b);
            foreach (var b in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                foreach (var c in b.coroutines.ToList())
                    if (c.CanResume) c.Step();
            RunStarts();
            foreach (var b in LiveBehaviours()) Call(b, "LateUpdate");
            foreach (var b in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                foreach (var c in b.coroutines.ToList())
                    if (c.WaitsForEndOfFrame) c.Step();
            foreach (var entry in destroyQueue.ToList())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                var op = pendingOperation;
                pendingLevel = null;
                pendingOperation = null;
                LoadLevel(level);
                if (op != null) op.isDone = true;
            }
            Input.EndFrame();
        }

        /// <summary>Ends the run as Application.Quit does: OnApplicationQuit on every live script, then the prefs are saved.</summary>
        public static void Quit()
        {
            // Unlike Unity, quitting here does not tear down the scene, so no OnDisable or
            // OnDestroy follows OnApplicationQuit.
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause(paused) as the device does when the app goes to the background and back.</summary>
        public static void Pause(bool paused)
        {
            // Unity also sends OnApplicationFocus when the app goes to the background and back;
            // this sends only OnApplicationPause.
            Broadcast("OnApplicationPause", paused);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                        foreach (var m in Messages.Find(c.GetType(), message))
                            if (m.GetParameters().Length == (arg == null ? 0 : 1)) Messages.Invoke(c, m, arg);
        }

        /// <summary>Clears the whole world: every object, scene, pref and clock, for a fresh run.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            states.Clear();
            pendingStart.Clear();
            scenes.Clear();
            destroyQueue.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
            deferred = null;
            pendingLevel = null;
            pendingOperation = null;
            LoadedLevel = "";
            QuitRequested = false;
            BeforeUpdate = null;
            Time.Reset();
            Input.EndFrame();
            Resources.UnloadAll();
            PlayerPrefs.Reload();
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed).ToList();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return objects.ToList().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()
                .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && State(b).started);
        }

        static Lifecycle State(Component c)
        {
            Lifecycle s;
            if (!states.TryGetValue(c, out s)) states[c] = s = new Lifecycle();
            return s;
        }

        static void RunStarts()
        {
            while (true)
            {
                var ready = pendingStart.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
                if (ready.Count == 0) return;
                foreach (var b in ready)
                {
                    pendingStart.Remove(b);
                    var s = State(b);
                    if (s.started) continue;
                    s.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void RunInvokes(MonoBehaviour b)
        {
            foreach (var inv in b.invocations.ToList())
            {
                if (b.destroyed) return;
                if (inv.due > Time.time) continue;
                if (inv.repeat > 0f) inv.due += inv.repeat;
                else b.invocations.Remove(inv);
                Call(b, inv.method);
            }
        }

        static void Call(Component c, string method)
        {
            if (c.destroyed) return;
            foreach (var m in Messages.Find(c.GetType(), method))
                if (m.GetParameters().Length == 0)
                {
                    Messages.Invoke((MonoBehaviour)c, m, null);
                    return;
                }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Awake once, then OnEnable when enabled, and a Start to come.</summary>
        static void Activate(Component c)
        {
            var s = State(c);
            var mb = c as MonoBehaviour;
            if (!s.awake)
            {
                s.awake = true;
                if (mb != null) Call(mb, "Awake");
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            var b = c as Behaviour;
            if (b != null && b.enabled && !s.enabled)
            {
                s.enabled = true;
                if (mb != null)
                {
                    Call(mb, "OnEnable");
                    if (!s.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
                }
            }
        }

        static void Deactivate(Component c, bool stopCoroutines)
        {
            var s = State(c);
            var mb = c as MonoBehaviour;
            if (s.enabled)
            {
                s.enabled = false;
                if (mb != null) Call(mb, "OnDisable");
            }
            if (mb != null && stopCoroutines) mb.StopAllCoroutines();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (deferred != null)
            {
                deferred.Add(c);
                return;
            }
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (!State(b).awake) return;
            if (b.enabled) Activate(b);
            else Deactivate(b, false);
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject root)
        {
            return root.transform.AllInTree().ToDictionary(t => t.gameObject, t => t.gameObject.activeInHierarchy);
        }

        internal static void ActiveChanged(GameObject root, Dictionary<GameObject, bool> before)
        {
            if (root.isAsset) return;
            foreach (var t in root.transform.AllInTree().ToList())
            {
                var go = t.gameObject;
                bool was;
                before.TryGetValue(go, out was);
                bool now = go.activeInHierarchy;
                if (was == now || go.destroyed) continue;
                foreach (var c in go.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (now)
                    {
                        if (deferred != null && deferred.Contains(c)) continue;
                        Activate(c);
                    }
                    else Deactivate(c, true);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var t in go.transform.AllInTree().Reverse().ToList()) DestroyObject(t.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (!c.gameObject.isAsset && states.ContainsKey(c))
            {
                var s = State(c);
                Deactivate(c, true);
                if (s.awake && c is MonoBehaviour) Call(c, "OnDestroy");
            }
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
            states.Remove(c);
            pendingStart.Remove(mb);
        }
    }
}
