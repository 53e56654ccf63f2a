// Stand-in for TrueSync's TrueSyncManager: runs the lockstep loop locally for the one local player.
// On each fixed step (Engine.BeforeFixedUpdate) it gives new active TrueSyncBehaviours their
// OnSyncedStart, collects OnSyncedInput into the local player's input, hands that input back through
// TrueSyncInput during each behaviour's OnSyncedUpdate, then sends the trigger callbacks of
// overlapping TS colliders. The manager lives on an object of the active scene (created on the first
// tick that finds a synced behaviour if the scene has none), so a new scene starts a new session.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace TrueSync
{
    public class TrueSyncManager : MonoBehaviour
    {
        private static TrueSyncManager _instance;

        public static TrueSyncManager instance { get { return _instance; } }

        /// <summary>Raised when a remote player drops out; the only player here is local.</summary>
        public event Action OnPlayerDisconnected = delegate { };

        /// <summary>The synced step length, the engine's fixed step.</summary>
        public static FP DeltaTime { get { return Engine.FixedStep; } }

        private TSPlayerInfo localPlayer;
        private readonly HashSet<TrueSyncBehaviour> started = new HashSet<TrueSyncBehaviour>();
        private readonly Dictionary<byte, Dictionary<byte, object>> inputByPlayer = new Dictionary<byte, Dictionary<byte, object>>();
        private HashSet<KeyValuePair<TSCollider2D, TSCollider2D>> contacts = new HashSet<KeyValuePair<TSCollider2D, TSCollider2D>>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Engine.BeforeFixedUpdate += Tick;
            Engine.OnReset += () =>
            {
                _instance = null;
                TrueSyncInput.Clear();
            };
        }

        private static void Tick()
        {
            var behaviours = new List<TrueSyncBehaviour>();
            foreach (var b in FindObjectsOfType<TrueSyncBehaviour>())
            {
                if (b.isActiveAndEnabled) behaviours.Add(b);
            }
            if (behaviours.Count == 0) return;
            if (_instance == null)
            {
                _instance = FindObjectOfType<TrueSyncManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("TrueSyncManager").AddComponent<TrueSyncManager>();
                }
            }
            _instance.Step(behaviours);
        }

        private void Step(List<TrueSyncBehaviour> behaviours)
        {
            if (localPlayer == null)
            {
                localPlayer = new TSPlayerInfo(1, PhotonNetwork.player.name);
            }

            foreach (var b in behaviours)
            {
                if (b == null || !started.Add(b)) continue;
                if (b.owner == null) b.owner = localPlayer;
                Run(b, b.OnSyncedStart);
            }

            var input = new Dictionary<byte, object>();
            TrueSyncInput.Collecting = input;
            foreach (var b in behaviours)
            {
                if (b != null && b.owner == localPlayer) Run(b, b.OnSyncedInput);
            }
            TrueSyncInput.Collecting = null;
            inputByPlayer[localPlayer.Id] = input;

            foreach (var b in behaviours)
            {
                if (b == null) continue;
                Dictionary<byte, object> ownerInput;
                inputByPlayer.TryGetValue(b.owner.Id, out ownerInput);
                TrueSyncInput.Current = ownerInput;
                Run(b, b.OnSyncedUpdate);
            }
            TrueSyncInput.Current = null;

            CheckTriggers();
        }

        /// <summary>An exception in one behaviour is logged and the tick goes on, as in Unity.</summary>
        private static void Run(TrueSyncBehaviour b, Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Each object of an overlapping pair in which at least one collider is a trigger gets
        /// OnSyncedTriggerEnter with the other object on the first tick, Stay on the following ones
        /// and Exit on the tick they no longer overlap.
        /// </summary>
        private void CheckTriggers()
        {
            var colliders = new List<TSCollider2D>();
            foreach (var c in FindObjectsOfType<TSCollider2D>())
            {
                if (c.isActiveAndEnabled) colliders.Add(c);
            }
            var now = new HashSet<KeyValuePair<TSCollider2D, TSCollider2D>>();
            foreach (var a in colliders)
            {
                foreach (var b in colliders)
                {
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !a.Overlaps(b)) continue;
                    var pair = new KeyValuePair<TSCollider2D, TSCollider2D>(a, b);
                    now.Add(pair);
                    Send(a, contacts.Contains(pair) ? "OnSyncedTriggerStay" : "OnSyncedTriggerEnter", b);
                }
            }
            foreach (var pair in contacts)
            {
                if (!now.Contains(pair)) Send(pair.Key, "OnSyncedTriggerExit", pair.Value);
            }
            contacts = now;
        }

        private static void Send(TSCollider2D to, string message, TSCollider2D other)
        {
            if (to == null || other == null) return;
            to.gameObject.SendMessage(message, other.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
