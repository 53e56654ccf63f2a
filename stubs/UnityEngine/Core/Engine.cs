// Stand-in for Unity's engine: the engine loop itself (no renderer). Not Unity API: the hooks that the host,
// the tests and the other stand-ins use.
//
//   Engine.Reset()                  destroys every object silently (no callbacks), clears scenes, scene and prefab
//                                   builders, coroutines, invokes and the PlayerPrefs cache; time, frame count and
//                                   timeScale back to start; drops the handlers of SceneManager's events and of
//                                   Application.logMessageReceived; the logger logs everything again; then raises
//                                   OnReset. Tests call it first.
//   Engine.Frame() / RunFrames(n)   one / n frames of FrameStep simulated seconds: pending scene loads, Start,
//                                   fixed steps (BeforeFixedUpdate, FixedUpdate, AfterFixedUpdate, WaitForFixedUpdate),
//                                   BeforeUpdate, Update, Invoke, coroutines, LateUpdate, AfterLateUpdate,
//                                   WaitForEndOfFrame, then Destroy.
//   Engine.FixedStep, FrameStep     0.02 s and 1/30 s by default.
//   events BeforeFixedUpdate, AfterFixedUpdate, BeforeUpdate, AfterLateUpdate, OnReset.
//   Engine.RegisterScene(name, builder)   build index = order of registration (Engine.SceneNames); the builder runs
//                                   with the life cycle held back (like a scene's deserialisation), then Awake/OnEnable run.
//   Engine.RegisterPrefab(path, builder)  for Resources.Load(path); built once, kept inactive outside any scene.
//   Engine.DataRoot                 folder for Resources text assets and AssetBundles (default: data/ found upwards).
//   Engine.PersistentDataPath       Application.persistentDataPath (default: env UNITY_PERSISTENT_DATA_PATH, else a
//                                   folder under the user's local application data).
//   Engine.Call(component, method, arg)   calls a message method by reflection (private too); false if it has none.
//   Engine.Broadcast(go, method, arg)     the message to every component of go and its active children.
//   Engine.SendMessageToAll(method, arg)  the message to every component of every active object.
//   Engine.SetApplicationPause(bool), Engine.Quit()   OnApplicationPause(bool) / OnApplicationQuit to all.
//   Engine.QuitRequested            set by Application.Quit; Engine.OpenedUrls: the URLs Application.OpenURL got.
//   Engine.Objects()                every live GameObject of the loaded scenes (inactive ones too).
// Notes for the other stand-ins: the life cycle (Awake, OnEnable, Start, Update, ... OnDestroy) is called on every
// Behaviour, not only MonoBehaviours, so a stand-in component may have these methods. An AsyncOperation subclass
// (a web request, say) calls Complete() when it is done; coroutines that yield it resume then. A stand-in that
// subscribes to SceneManager's events or Application.logMessageReceived does it again in OnReset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FixedStep = 0.02f;
        public static float FrameStep = 1f / 30f;
        public static event Action BeforeFixedUpdate, AfterFixedUpdate, BeforeUpdate, AfterLateUpdate, OnReset;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();

        static string dataRoot, persistentPath;
        public static string DataRoot
        {
            get { return dataRoot ?? (dataRoot = FindDataRoot()); }
            set { dataRoot = value; }
        }
        public static string PersistentDataPath
        {
            get
            {
                string path = persistentPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CardBattleGame");
                Directory.CreateDirectory(path);
                return path;
            }
            set { persistentPath = value; PlayerPrefs.ClearCache(); }
        }
        static string FindDataRoot()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "data"))) return Path.Combine(dir.FullName, "data");
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        // ---- time ----
        internal static double time, unscaledTime, fixedTime, levelLoadTime;
        internal static float deltaTime, timeScale = 1f;
        internal static int frameCount;
        internal static bool inFixedUpdate;

        // ---- objects ----
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>While above 0, new objects are being built (scene, prefab, clone): no life cycle yet.</summary>
        internal static int buildDepth;

        internal sealed class InvokeEntry { public MonoBehaviour target; public string method; public double at; public float rate; }

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            time = unscaledTime = fixedTime = levelLoadTime = 0; deltaTime = 0; timeScale = 1f; frameCount = 0;
            FixedStep = 0.02f; FrameStep = 1f / 30f; buildDepth = 0; inFixedUpdate = false;
            QuitRequested = false; OpenedUrls.Clear();
            PlayerPrefs.ClearCache();
            Application.ClearLogHandlers();
            Debug.unityLogger.logEnabled = true;
            Debug.unityLogger.filterLogType = LogType.Log;
            ResetScenes();
            OnReset?.Invoke();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            ProcessSceneOps();
            frameCount++;
            unscaledTime += FrameStep;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            ForEachBehaviour(null);
            while (fixedTime + FixedStep <= time + 1e-9)
            {
                fixedTime += FixedStep;
                inFixedUpdate = true;
                BeforeFixedUpdate?.Invoke();
                ForEachBehaviour("FixedUpdate");
                AfterFixedUpdate?.Invoke();
                ResumeCoroutines(0);
                inFixedUpdate = false;
            }
            BeforeUpdate?.Invoke();
            ForEachBehaviour("Update");
            RunInvokes();
            ResumeCoroutines(1);
            ForEachBehaviour("LateUpdate");
            AfterLateUpdate?.Invoke();
            ResumeCoroutines(2);
            var due = destroys.Where(d => d.Value <= time).Select(d => d.Key).ToList();
            destroys.RemoveAll(d => d.Value <= time);
            foreach (var obj in due) DestroyNow(obj);
        }

        /// <summary>Calls Start where due, then the method (if any) on every active and enabled behaviour.</summary>
        static void ForEachBehaviour(string method)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Behaviour b) || !b.onEnabled || b.destroyed) continue;
                    if (!b.started) { b.started = true; Call(b, "Start"); }
                    if (method != null && b.onEnabled && !b.destroyed) Call(b, method);
                }
            }
        }

        // ---- registration and life cycle ----
        internal static void Register(GameObject go)
        {
            go.sceneHandle = buildingScene ?? activeScene;
            objects.Add(go);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component");
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            return c;
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Sync(Component c)
        {
            if (buildDepth > 0 || !(c is Behaviour b) || b.destroyed) return;
            var go = b.gameObject;
            if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            bool enable = go.activeInHierarchy && b.enabled && !b.destroyed;
            if (enable && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
            else if (!enable && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb, co => true);
        }
        internal static void SyncHierarchy(GameObject root)
        {
            if (buildDepth > 0) return;
            foreach (var go in root.transform.Subtree(true).ToArray())
                foreach (var c in go.components.ToArray()) Sync(c);
        }

        /// <summary>Finds a message method by name on the type or its bases, private ones too (cached).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return methodCache[key] = found;
        }

        /// <summary>Calls a message method by reflection; an IEnumerator result runs as a coroutine.
        /// Exceptions are logged, as Unity does. Returns false if the component has no such method.</summary>
        public static bool Call(Component target, string method, object arg = null)
        {
            return CallOn(target, method, arg);
        }
        internal static bool CallOn(object target, string method, object arg)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        public static void Broadcast(GameObject go, string method, object arg = null) { go.BroadcastMessage(method, arg, SendMessageOptions.DontRequireReceiver); }

        public static void SendMessageToAll(string method, object arg = null)
        {
            foreach (var go in Objects().Where(g => g.activeInHierarchy).ToArray())
                foreach (var c in go.components.ToArray()) if (!c.destroyed) CallOn(c, method, arg);
        }
        public static void SetApplicationPause(bool paused) { SendMessageToAll("OnApplicationPause", paused); }
        public static void Quit() { SendMessageToAll("OnApplicationQuit"); }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner && which(co)) co.done = true;
        }

        /// <summary>Runs a coroutine until its next yield; a yielded IEnumerator runs nested on top.</summary>
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (var waiting in coroutines.Where(c => !c.done && c.wait == co).ToList()) Step(waiting);
                    return;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = current;
                co.waitFrame = frameCount;
                if (current is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        /// <summary>Resumes the coroutines whose wait is over: phase 0 after a fixed step, 1 after Update, 2 at the frame's end.</summary>
        static void ResumeCoroutines(int phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                object w = co.wait;
                bool ready;
                if (w is WaitForFixedUpdate) ready = phase == 0;
                else if (w is WaitForEndOfFrame) ready = phase == 2;
                else if (phase != 1) ready = false;
                else if (w is WaitForSeconds) ready = time >= co.waitUntil && frameCount > co.waitFrame;
                else if (w is Coroutine other) ready = other.done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = frameCount > co.waitFrame;
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = time + delay, rate = rate });
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.at > time) continue;
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                if (!Call(i.target, i.method))
                    Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroys.Add(new KeyValuePair<Object, double>(obj, delay <= 0 ? double.NegativeInfinity : time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Subtree(true).ToArray();
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) Teardown(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
                objects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                Teardown(comp);
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
            {
                if (obj is ScriptableObject) { CallOn(obj, "OnDisable", null); CallOn(obj, "OnDestroy", null); }
                obj.destroyed = true;
            }
        }

        static void Teardown(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
            if (b is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.target == (object)mb);
            }
            if (b.awoken) Call(b, "OnDestroy");
        }

        // ---- finding ----
        /// <summary>Every live GameObject in a loaded scene (prefab templates left out), inactive ones too.</summary>
        public static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed && g.sceneHandle != AssetScene); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            var active = Objects().Where(g => g.activeInHierarchy).ToArray();
            if (type.IsAssignableFrom(typeof(GameObject))) return active.Where(type.IsInstanceOfType);
            return active.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }
    }
}
