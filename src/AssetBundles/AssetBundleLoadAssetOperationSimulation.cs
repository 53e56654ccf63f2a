/*
 * Wraps an object that is already available as a load operation that is complete from the start,
 * so callers waiting on it get the object at once.
 */
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // The as cast gives null when the held object is not a T.
            return m_SimulatedObject as T;
        }

        // Returns true if more Update calls are required.
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

}
