/*
 * Defines load operations that a coroutine can yield on. As an IEnumerator, MoveNext returns true
 * until IsDone reports completion, and Current is always null.
 */
using UnityEngine;
using System.Collections;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public abstract bool Update();

        public abstract bool IsDone();

        // Implement IEnumerator
        public object Current
        {
            get
            {
                return null;
            }
        }
        public bool MoveNext()
        {
            return !IsDone();
        }

        /// <summary>
        /// Does nothing, so the enumerator cannot restart an operation.
        /// </summary>
        public void Reset()
        {
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

}
