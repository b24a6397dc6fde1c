// Stand-in for the Unity player loop: the part of the engine that owns scenes and frames. Unity's own
// API has no such class; the host program (example/) and the tests drive the game through it:
// register scenes, load one, run frames, quit. Messages run as Unity runs them: Awake and OnEnable when
// an object becomes active, Start before a behaviour's first Update, then Update, coroutines and
// Invoke, LateUpdate, and Destroy at the end of the frame. An exception in one message is logged
// and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static int creatingAssets;
        static int deferring;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> assets = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<GameObject> deferredObjects = new List<GameObject>();
        static readonly List<Component> deferredComponents = new List<Component>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static string pendingScene;
        static int sceneHandle;

        public static string ActiveSceneName { get; private set; } = "";
        public static bool QuitRequested { get; internal set; }

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        /// <summary>Prefabs: objects made inside this scope are assets, outside every scene, and never run.</summary>
        public static IDisposable Assets() { creatingAssets++; return new Scope(() => creatingAssets--); }

        class Scope : IDisposable
        {
            readonly Action end;
            public Scope(Action end) { this.end = end; }
            public void Dispose() { end(); }
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }

        /// <summary>Unloads the current scene and builds the named one now; its objects wake together, as a loaded scene's do.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Unload();
            ActiveSceneName = name;
            sceneHandle++;
            BeginDefer();
            try { build(); }
            finally { EndDefer(); }
        }

        internal static bool RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            pendingScene = name;
            return true;
        }

        static void Unload()
        {
            foreach (var go in objects.Where(g => g.transform.parentField == null).ToArray()) DestroyNow(go);
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
        }

        /// <summary>When set, frames keep to the wall clock as a player's do; otherwise they run as fast as they can.</summary>
        public static bool RealTime { get; set; }
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double due;

        /// <summary>One frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float dt)
        {
            if (RealTime)
            {
                double now = clock.Elapsed.TotalSeconds;
                due = Math.Max(due + dt, now);
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(due - now));
            }
            Time.Advance(dt);
            RunStarts();
            Physics.Step();
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Message(mb, "Update");
            RunStarts();
            RunTimers();
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Message(mb, "LateUpdate");
            ProcessDestroys();
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt until seconds of game time have passed.</summary>
        public static void Run(float seconds, float dt = 0.05f)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-4f && !QuitRequested) Frame(Mathf.Min(dt, end - Time.unscaledTime));
        }

        /// <summary>The player losing or gaining focus, or being paused and resumed: the messages Unity sends.</summary>
        public static void Focus(bool focus) { foreach (var mb in Live()) Message(mb, "OnApplicationFocus", focus); }
        public static void Pause(bool paused) { foreach (var mb in Live()) Message(mb, "OnApplicationPause", paused); }

        /// <summary>What Unity does on quit: OnApplicationQuit, then every object destroyed.</summary>
        public static void Quit()
        {
            foreach (var mb in Live()) Message(mb, "OnApplicationQuit");
            Unload();
        }

        /// <summary>For tests: quit, then forget prefs, time, input, prefabs, scenes and the network.</summary>
        public static void Reset()
        {
            Quit();
            objects.Clear();
            assets.Clear();
            behaviours.Clear();
            scenes.Clear();
            pendingScene = null;
            ActiveSceneName = "";
            QuitRequested = false;
            RealTime = false;
            PlayerPrefs.DeleteAll();
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            Photon.Pun.PhotonNetwork.Reset();
            Debug.history.Clear();
        }

        static MonoBehaviour[] Live() { return behaviours.Where(b => !b.destroyed).ToArray(); }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = Live().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToArray();
                if (todo.Length == 0) return;
                foreach (var mb in todo)
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    var r = Message(mb, "Start") as IEnumerator;
                    if (r != null) StartCoroutine(mb, r);
                }
            }
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            if (go.isAsset) { assets.Add(go); return; }
            go.sceneHandle = sceneHandle;
            objects.Add(go);
            if (deferring > 0) deferredObjects.Add(go);
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            foreach (var g in Hierarchy(go))
            {
                g.isAsset = asset;
                if (asset)
                {
                    objects.Remove(g);
                    assets.Add(g);
                    foreach (var mb in g.components.OfType<MonoBehaviour>()) behaviours.Remove(mb);
                }
                else
                {
                    assets.Remove(g);
                    Register(g);
                    foreach (var c in g.components) ComponentAdded(c);
                }
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        /// <summary>With includeInactive, loaded assets (prefabs) too, as FindObjectsOfTypeAll gives them.</summary>
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var all = includeInactive ? SceneObjects().Concat(assets.Where(g => !g.destroyed).ToArray()) : SceneObjects().Where(g => g.activeInHierarchy);
            if (type == typeof(GameObject)) return all.Cast<Object>();
            return all
                .SelectMany(g => g.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed)).Cast<Object>();
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset) return;
            c.Attached();
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            int order = ExecutionOrder(mb.GetType());
            int i = behaviours.Count;
            while (i > 0 && ExecutionOrder(behaviours[i - 1].GetType()) > order) i--;
            behaviours.Insert(i, mb);
            if (deferring > 0) deferredComponents.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        static int ExecutionOrder(Type t)
        {
            int o;
            if (!orders.TryGetValue(t, out o))
            {
                var a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
                orders[t] = o = a == null ? 0 : a.order;
            }
            return o;
        }

        internal static void BeginDefer() { deferring++; }

        internal static void EndDefer()
        {
            if (--deferring > 0) return;
            var gos = deferredObjects.ToArray();
            var comps = deferredComponents.ToArray();
            deferredObjects.Clear();
            deferredComponents.Clear();
            var toWake = comps.OfType<MonoBehaviour>().Concat(gos.SelectMany(g => g.components.OfType<MonoBehaviour>())).Distinct()
                .Where(mb => !mb.destroyed && mb.gameObject.activeInHierarchy)
                .OrderBy(mb => ExecutionOrder(mb.GetType())).ToArray();
            foreach (var g in gos) g.wasActive = g.activeInHierarchy;
            foreach (var mb in toWake) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            mb.gameObject.wasActive = true;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        internal static void RefreshActive(GameObject root)
        {
            if (deferring > 0 || root.isAsset) return;
            foreach (var go in Hierarchy(root).ToArray())
            {
                bool now = go.activeInHierarchy;
                if (now == go.wasActive) continue;
                go.wasActive = now;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now) Wake(mb);
                    else if (mb.awoken && mb.enabledField)
                    {
                        Message(mb, "OnDisable");
                        StopAllCoroutines(mb);
                    }
                }
                foreach (var c in go.components) c.ActiveChanged();
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || deferring > 0 || !mb.gameObject.activeInHierarchy) return;
            Message(mb, mb.enabledField ? "OnEnable" : "OnDisable");
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.time + 1e-6f).ToArray();
            foreach (var p in due) destroyQueue.Remove(p);
            foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var all = Hierarchy(go).ToArray();
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken && mb.enabledField && g.wasActive) Message(mb, "OnDisable");
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if (mb != null && mb.awoken) Message(mb, "OnDestroy");
                    }
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                foreach (var g in all)
                {
                    foreach (var c in g.components) Forget(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                var mb = comp as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    if (mb.enabledField && mb.gameObject.activeInHierarchy) Message(mb, "OnDisable");
                    Message(mb, "OnDestroy");
                }
                comp.gameObject.components.Remove(comp);
                Forget(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.Detached();
            c.destroyed = true;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Remove(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
            StopAllCoroutines(mb);
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            lock (methodCache)
            {
                if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
                MethodInfo m;
                if (byName.TryGetValue(name, out m)) return m;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) break;
                }
                byName[name] = m;
                return m;
            }
        }

        /// <summary>Calls a message method by name, private ones too, with or without its one parameter.</summary>
        internal static object Message(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            return Call(mb, m, arg);
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, mb);
                return null;
            }
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return Call(mb, m, arg);
        }

        // ---- Invoke and coroutines ----

        internal static void Schedule(MonoBehaviour mb, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = mb, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null;
            co.waitUntil = 0;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    co.done = true;
                    return;
                }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds) { co.waitUntil = Time.time + ((WaitForSeconds)y).seconds; return; }
                if (y is Coroutine) { co.waitFor = (Coroutine)y; return; }
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                // Every other yielded value, null included, resumes on the next frame after
                // Update, so a WaitForEndOfFrame or WaitForFixedUpdate also waits for that point
                // rather than the end of this frame or the next physics step as in Unity.
                co.resumeFrame = Time.frameCount + 1;
                return;
            }
            co.done = true;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine co, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)mb && (c == (object)co || c.root == routine))) c.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)mb)) c.done = true;
        }

        static void RunTimers()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitUntil > Time.time + 1e-6f || co.resumeFrame > Time.frameCount) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);

            var due = invokes.Where(i => i.due <= Time.time + 1e-6f).OrderBy(i => i.due).ToArray();
            foreach (var inv in due)
            {
                if (!invokes.Contains(inv) || inv.owner.destroyed) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                CallMethod(inv.owner, inv.method, null);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; private set; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}
