// Stand-in for TrueSync's TrueSyncInput: the per-player input of one synced tick, keyed by byte;
// part of the TrueSync stand-in that runs the lockstep loop locally.
using System.Collections.Generic;

namespace TrueSync
{
    public static class TrueSyncInput
    {
        /// <summary>Filled by the Set* calls made in OnSyncedInput.</summary>
        internal static Dictionary<byte, object> Collecting;

        /// <summary>The owner's input that the Get* calls read in OnSyncedUpdate.</summary>
        internal static Dictionary<byte, object> Current;

        internal static void Clear()
        {
            Collecting = null;
            Current = null;
        }

        private static void Set(byte key, object value)
        {
            if (Collecting == null)
            {
                throw new System.InvalidOperationException("TrueSyncInput.Set* is only valid inside OnSyncedInput.");
            }
            Collecting[key] = value;
        }

        /// <summary>A key that the owner did not set this tick reads as the type's default.</summary>
        private static T Get<T>(byte key)
        {
            object value;
            if (Current != null && Current.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        public static void SetInt(byte key, int value) { Set(key, value); }
        public static int GetInt(byte key) { return Get<int>(key); }

        public static void SetString(byte key, string value) { Set(key, value); }
        public static string GetString(byte key) { return Get<string>(key); }

        public static void SetTSVector(byte key, TSVector value) { Set(key, value); }
        public static TSVector GetTSVector(byte key) { return Get<TSVector>(key); }
    }
}
