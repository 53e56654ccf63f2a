// Stand-in for Unity's engine: assets (Resources, AssetBundle, TextAsset, ScriptableObject). Text assets are
// files under Engine.DataRoot, prefabs come from builders registered with Engine.RegisterPrefab, and art
// (sprites, textures, clips, materials...) is a blank placeholder object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        internal static readonly List<AssetBundle> bundles = new List<AssetBundle>();

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> builder) { prefabBuilders[resourcesPath] = builder; }

        /// <summary>Runs a builder with the life cycle held back and new objects put into the given scene.</summary>
        internal static T Build<T>(int scene, Func<T> builder)
        {
            var outer = buildingScene;
            buildingScene = scene;
            buildDepth++;
            try { return builder(); }
            finally { buildDepth--; buildingScene = outer; }
        }

        /// <summary>The prefab template for a Resources path, built on first use; inactive and outside any scene.</summary>
        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out var cached) && cached != null) return (GameObject)cached;
            if (!prefabBuilders.TryGetValue(path, out var builder)) return null;
            var go = Build(AssetScene, builder);
            prefabs[path] = go;
            return go;
        }
        internal static IEnumerable<string> PrefabPaths { get { return prefabBuilders.Keys; } }

        /// <summary>Loads an asset of the type from a place: the prefab or component registered under the path,
        /// a text file (TextAsset), or a blank placeholder for art types. Cached per path and type.</summary>
        internal static Object LoadAsset(string path, Type type, Func<string, string> findFile)
        {
            string key = path + "|" + type.FullName;
            if (prefabs.TryGetValue(key, out var asset) && asset != null) return asset;
            var go = Prefab(path);
            if (go != null)
                return type.IsAssignableFrom(typeof(GameObject)) ? go : typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            string file = findFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (type == typeof(Object) || type == typeof(TextAsset) || type.IsAbstract) return null;
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(path.Split('|').Last());
            return prefabs[key] = asset;
        }

        internal static string FindDataFile(string folder, string path)
        {
            string full = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return Engine.LoadAsset(path, systemTypeInstance, p => Engine.FindDataFile(Engine.DataRoot, p));
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = path.TrimEnd('/') + "/";
            var names = Engine.PrefabPaths.Where(p => p.StartsWith(prefix, StringComparison.Ordinal) || p == path).ToList();
            string dir = Path.Combine(Engine.DataRoot, path);
            if (Directory.Exists(dir))
                names.AddRange(Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => prefix + Path.GetFileNameWithoutExtension(f)));
            return names.Distinct().Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The asset is loaded synchronously and the request is already done when returned, unlike
        /// Unity, where it finishes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }
        /// <summary>
        /// Nothing is unloaded and the operation is returned already complete, whereas Unity frees
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.CallOn(so, "Awake", null);
            Engine.CallOn(so, "OnEnable", null);
            return so;
        }
    }

    /// <summary>An asset bundle: here a folder (under Engine.DataRoot unless the path is rooted) whose files are its assets.</summary>
    public class AssetBundle : Object
    {
        string folder;
        static List<AssetBundle> loaded { get { return Engine.bundles; } }

        public static AssetBundle LoadFromFile(string path)
        {
            string folder = Path.Combine(Engine.DataRoot, path);
            if (!Directory.Exists(folder) || loaded.Any(b => b.folder == folder && b))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { folder = folder, name = Path.GetFileName(path) };
            loaded.Add(bundle);
            return bundle;
        }
        /// <summary>
        /// The bundle is opened synchronously and the request comes back already done, unlike
        /// Unity, which completes it in a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            request.Complete();
            return request;
        }

        public string[] GetAllAssetNames()
        {
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/').ToLowerInvariant()).ToArray();
        }
        string FindFile(string name)
        {
            return Engine.FindDataFile(folder, name) ?? Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
        }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            // Asking for plain Object loads the file as a TextAsset in this stub, whereas Unity
            // returns the asset of that name as whatever type it is.
            if (type == typeof(Object)) type = typeof(TextAsset);
            return FindFile(name) == null ? null : Engine.LoadAsset(folder + "|" + name, type, p => FindFile(name));
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        /// <summary>
        /// The asset is loaded synchronously and the request is done on return, unlike Unity, where
        /// it completes later.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so assets already loaded from the bundle stay alive,
        /// whereas Unity destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); destroyed = true; }
    }

    public class AssetBundleRequest : ResourceRequest { }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
    public class AssetBundleManifest : Object { }
}
