/*
 * Polls AssetBundleManager for a named bundle and, once it is loaded, starts an asynchronous load
 * of one asset of the given type from it. Update and IsDone share the request and error fields, so
 * IsDone can be called alone and drives the polling itself.
 */
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads one asset from an AssetBundle: waits until AssetBundleManager holds the bundle, then
    /// requests the asset from it. Done when that request is done, or when the bundle failed.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected System.Type m_Type;
        /// <summary>
        /// Stays null until the bundle is available; once set, no further Update work happens.
        /// </summary>
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public string Error
        {
            get { return m_DownloadingError; }
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                // Null also when the loaded asset is not a T.
                return m_Request.asset as T;
            }
            return null;
        }

        // Returns true if more Update calls are required.
        public override bool Update()
        {
            // Polling stops once the asset request is issued or the bundle reported an error.
            if (m_Request != null || m_DownloadingError != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
                return false;
            }
            // True means the bundle is still pending without error, so callers keep polling.
            return m_DownloadingError == null;
        }

        public override bool IsDone()
        {
            if (m_Request == null)
            {
                // Lets callers poll IsDone without calling Update separately.
                Update();
            }
            if (m_Request == null)
            {
                if (m_DownloadingError != null)
                {
                    Debug.LogError(m_DownloadingError);
                    return true;
                }
                return false;
            }
            return m_Request.isDone;
        }
    }
}
