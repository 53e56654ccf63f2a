using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Keeps the loaded AssetBundles by name (with a reference count) and hands out asset load
    /// operations. Bundles are read from files named after the bundle under BaseLocation
    /// (the application's data folder unless set).
    /// </summary>
    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        private static string m_BaseLocation;

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static string BaseLocation
        {
            get { return m_BaseLocation ?? Application.dataPath; }
            set { m_BaseLocation = value; }
        }

        /// <summary>
        /// Loads the bundle unless it is loaded already, in which case its reference count goes up.
        /// A bundle that cannot be read leaves an error for GetLoadedAssetBundle.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle loaded;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded) && loaded.m_AssetBundle != null)
            {
                loaded.m_ReferencedCount++;
                return;
            }

            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(BaseLocation, assetBundleName));
            if (bundle == null)
            {
                m_DownloadingErrors[assetBundleName] = "Failed to load AssetBundle " + assetBundleName + " from " + BaseLocation;
                return;
            }
            m_DownloadingErrors.Remove(assetBundleName);
            m_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle) && bundle.m_AssetBundle != null)
            {
                return bundle;
            }
            return null;
        }

        /// <summary>
        /// Loads the bundle when needed and starts loading one asset of the given type from it.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
        {
            string error;
            if (GetLoadedAssetBundle(assetBundleName, out error) == null)
            {
                LoadAssetBundle(assetBundleName);
            }
            return new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
        }

        /// <summary>
        /// Drops one reference; the bundle is unloaded when none is left.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return;
            }
            if (--bundle.m_ReferencedCount <= 0)
            {
                if (bundle.m_AssetBundle != null)
                {
                    bundle.m_AssetBundle.Unload(false);
                }
                m_LoadedAssetBundles.Remove(assetBundleName);
            }
        }
    }
}
