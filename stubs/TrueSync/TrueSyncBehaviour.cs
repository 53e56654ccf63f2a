// Stand-in for TrueSync's TrueSyncBehaviour and TSPlayerInfo: the synced callbacks that the local
// lockstep loop of the TrueSync stand-in (TrueSyncManager) calls.
using UnityEngine;

namespace TrueSync
{
    public class TSPlayerInfo
    {
        public byte Id;
        public string Name;

        public TSPlayerInfo(byte id, string name)
        {
            Id = id;
            Name = name;
        }
    }

    /// <summary>
    /// TrueSyncManager calls OnSyncedStart once, then OnSyncedInput and OnSyncedUpdate on each tick.
    /// Trigger callbacks (OnSyncedTriggerEnter/Stay/Exit(GameObject)) are sent by name to the
    /// objects of both colliders.
    /// </summary>
    public class TrueSyncBehaviour : MonoBehaviour
    {
        [System.NonSerialized]
        public TSPlayerInfo owner;

        private TSTransform2D _tsTransform2D;

        /// <summary>The object's TSTransform2D; added on first use if the object has none.</summary>
        public TSTransform2D tsTransform2D
        {
            get
            {
                if (_tsTransform2D == null)
                {
                    _tsTransform2D = GetComponent<TSTransform2D>();
                    if (_tsTransform2D == null)
                    {
                        _tsTransform2D = gameObject.AddComponent<TSTransform2D>();
                    }
                }
                return _tsTransform2D;
            }
        }

        public virtual void OnSyncedStart() { }

        public virtual void OnSyncedInput() { }

        public virtual void OnSyncedUpdate() { }
    }
}
