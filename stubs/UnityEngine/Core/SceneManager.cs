// Stand-in for Unity's engine: scenes (SceneManager, Scene, LoadSceneMode), built by builders that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal sealed class SceneData { public int handle; public string name; public int buildIndex; public bool loaded; }

        internal const int AssetScene = -1;
        internal static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static int activeScene, dontDestroyScene;
        internal static int? buildingScene;
        static int nextSceneHandle;
        static readonly List<KeyValuePair<string, Action>> sceneBuilders = new List<KeyValuePair<string, Action>>();
        static readonly List<Func<bool>> sceneOps = new List<Func<bool>>();

        /// <summary>
        /// In this stub, scenes exist only through builders registered here, and the order of
        /// registration gives each scene's build index; Unity takes build indexes from the scene
        /// list in the build settings.
        /// </summary>
        public static void RegisterScene(string name, Action builder) { sceneBuilders.Add(new KeyValuePair<string, Action>(name, builder)); }
        public static IList<string> SceneNames { get { return sceneBuilders.Select(b => b.Key).ToList(); } }

        static void ResetScenes()
        {
            SceneManager.ClearHandlers();
            scenes.Clear(); loadedScenes.Clear(); sceneBuilders.Clear(); sceneOps.Clear();
            foreach (var bundle in bundles.ToArray()) bundle.Unload(false);
            prefabBuilders.Clear(); prefabs.Clear(); bundles.Clear();
            buildingScene = null;
            dontDestroyScene = NewScene("DontDestroyOnLoad", -1).handle;
            var first = NewScene("Untitled", -1);
            loadedScenes.Add(first);
            activeScene = first.handle;
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            var s = new SceneData { handle = ++nextSceneHandle, name = name, buildIndex = buildIndex, loaded = true };
            scenes[s.handle] = s;
            return s;
        }

        internal static List<GameObject> Roots(int sceneHandle)
        {
            return objects.Where(g => !g.destroyed && g.sceneHandle == sceneHandle && g.transform.parentTransform == null).ToList();
        }

        internal static int BuildIndexOf(string name) { return sceneBuilders.FindIndex(b => b.Key == name); }

        internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode, string label = null)
        {
            if (index < 0 || index >= sceneBuilders.Count)
            {
                Debug.LogError("Scene '" + (label ?? index.ToString()) + "' couldn't be loaded because it has not been registered");
                return null;
            }
            var op = new AsyncOperation { progressValue = 0.9f };
            sceneOps.Add(() =>
            {
                if (!op.allowSceneActivation) return false;
                LoadNow(index, mode);
                op.Complete();
                return true;
            });
            return op;
        }

        internal static AsyncOperation QueueUnload(Scene scene)
        {
            if (!scene.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (loadedScenes.Count == 1) { Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported."); return null; }
            var op = new AsyncOperation();
            sceneOps.Add(() => { UnloadNow(scenes[scene.handle]); op.Complete(); return true; });
            return op;
        }

        static void ProcessSceneOps()
        {
            int n = sceneOps.Count;
            for (int i = 0; i < n && sceneOps.Count > 0; i++)
            {
                if (!sceneOps[0]()) break;
                sceneOps.RemoveAt(0);
            }
        }

        static void LoadNow(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in loadedScenes.ToArray()) UnloadNow(old);
            var data = NewScene(sceneBuilders[index].Key, index);
            loadedScenes.Add(data);
            var previous = activeScene;
            if (mode == LoadSceneMode.Single) { activeScene = data.handle; levelLoadTime = time; }
            buildingScene = data.handle;
            buildDepth++;
            try { sceneBuilders[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildDepth--; buildingScene = null; }
            foreach (var root in Roots(data.handle)) SyncHierarchy(root);
            SceneManager.RaiseLoaded(new Scene(data.handle), mode);
            if (previous != activeScene) SceneManager.RaiseActiveChanged(new Scene(previous), new Scene(activeScene));
        }

        static void UnloadNow(SceneData data)
        {
            if (!data.loaded) return;
            foreach (var root in Roots(data.handle)) DestroyNow(root);
            data.loaded = false;
            loadedScenes.Remove(data);
            if (activeScene == data.handle && loadedScenes.Count > 0) activeScene = loadedScenes[0].handle;
            SceneManager.RaiseUnloaded(new Scene(data.handle));
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parentTransform != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            foreach (var g in go.transform.Subtree(true)) g.sceneHandle = dontDestroyScene;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        Engine.SceneData Data { get { Engine.scenes.TryGetValue(handle, out var d); return d; } }
        public string name { get { return Data?.name; } }
        public int buildIndex { get { return Data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return Data?.loaded ?? false; } }
        public bool IsValid() { return Data != null; }
        /// <summary>
        /// This stub does not check that the scene is valid or loaded and returns whatever live
        /// roots still carry the handle, usually none; Unity throws an ArgumentException for a
        /// scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return Engine.Roots(handle).ToArray(); }
        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void ClearHandlers() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }
        internal static void RaiseActiveChanged(Scene a, Scene b) { activeSceneChanged?.Invoke(a, b); }

        public static int sceneCount { get { return Engine.loadedScenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = GetActiveScene();
            Engine.activeScene = scene.handle;
            if (previous != scene) RaiseActiveChanged(previous, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.loadedScenes[index].handle); }
        public static Scene GetSceneByName(string name)
        {
            // This stub matches only the exact name of a loaded scene; Unity also accepts the
            // scene's path as shown in the build settings.
            var d = Engine.loadedScenes.FirstOrDefault(s => s.name == name);
            return new Scene(d?.handle ?? 0);
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            var d = Engine.loadedScenes.FirstOrDefault(s => s.buildIndex == buildIndex);
            return new Scene(d?.handle ?? 0);
        }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(Engine.BuildIndexOf(sceneName), mode, sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(sceneBuildIndex, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.QueueUnload(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return Engine.QueueUnload(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Engine.QueueUnload(scene); }
    }
}
