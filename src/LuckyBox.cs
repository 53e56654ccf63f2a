using UnityEngine;

/// <summary>
/// Lucky box (loot crate) types shared by the store, the reward screens and the backend requests.
/// </summary>
public class LuckyBox
{
    /// <summary>
    /// Where an opened box comes from.
    /// </summary>
    public enum SlotType
    {
        None,
        Free,
        Battle,
        Loot,
        Credit,
        Common,
        Store,
        Predefined,
        FirstTimeBuyer
    }

    /// <summary>
    /// The player's box state as the server reported it. The free box timer keeps running from the
    /// moment the status arrived, so a status held by a display counts down by itself and refills
    /// free boxes (every freeBoxRefillSpeed seconds, up to freeBoxMaximum) without a new request.
    /// </summary>
    public class LuckyBoxStatus
    {
        public const int BattleBoxGaugePerBox = 5;

        /// <summary>Free boxes ready when the status was sent.</summary>
        public int freeBoxCount { get; set; }

        /// <summary>Seconds until the next free box when the status was sent; 0 when none is pending.</summary>
        public int remainingFreeBoxTime { get; set; }

        /// <summary>Towers destroyed today; every 5 unlock one battle box.</summary>
        public int battleBoxGauge { get; set; }

        /// <summary>Battle boxes opened today.</summary>
        public int battleBoxOpenCount { get; set; }

        /// <summary>Loot boxes the player may still collect from matches.</summary>
        public int lootBoxCount { get; set; }

        private readonly float receivedAt;

        public LuckyBoxStatus()
        {
            receivedAt = Time.realtimeSinceStartup;
        }

        private float SecondsSinceReceived
        {
            get { return Mathf.Max(0f, Time.realtimeSinceStartup - receivedAt); }
        }

        private static int FreeBoxMaximum
        {
            get { return ReadGlobalVariable(x => x.freeBoxMaximum()); }
        }

        private static int FreeBoxRefillSpeed
        {
            get { return ReadGlobalVariable(x => x.freeBoxRefillSpeed()); }
        }

        private static int MaxBattleBoxCount
        {
            get { return ReadGlobalVariable(x => x.maxBattleBoxCount()); }
        }

        /// <summary>
        /// 0 until the global variables are loaded.
        /// </summary>
        private static int ReadGlobalVariable(System.Func<GlobalVariableDictionary, int> read)
        {
            GlobalAppData appData = GlobalAppData.instance;
            if (appData == null || appData.globalVariableDictionary == null || appData.globalVariableDictionary.dictionary == null)
            {
                return 0;
            }
            return read(appData.globalVariableDictionary);
        }

        /// <summary>
        /// Free boxes refilled since the status arrived, counting the pending one and each
        /// refill period after it.
        /// </summary>
        private int RefilledSinceReceived()
        {
            if (remainingFreeBoxTime <= 0)
            {
                return 0;
            }
            float elapsed = SecondsSinceReceived;
            if (elapsed < remainingFreeBoxTime)
            {
                return 0;
            }
            int refillSpeed = FreeBoxRefillSpeed;
            if (refillSpeed <= 0)
            {
                return 1;
            }
            return 1 + (int)((elapsed - remainingFreeBoxTime) / refillSpeed);
        }

        public int GetAvailableFreeBoxAmount()
        {
            int amount = freeBoxCount + RefilledSinceReceived();
            int maximum = FreeBoxMaximum;
            if (maximum > 0 && amount > maximum)
            {
                amount = Mathf.Max(freeBoxCount, maximum);
            }
            return amount;
        }

        /// <summary>
        /// Whole seconds until the next free box; 0 when none is pending or the stack is full.
        /// </summary>
        public int GetRemainingTimeForNextFreeBox()
        {
            int maximum = FreeBoxMaximum;
            if (remainingFreeBoxTime <= 0 || (maximum > 0 && GetAvailableFreeBoxAmount() >= maximum))
            {
                return 0;
            }

            float elapsed = SecondsSinceReceived;
            float remaining = remainingFreeBoxTime - elapsed;
            if (remaining <= 0f)
            {
                int refillSpeed = FreeBoxRefillSpeed;
                if (refillSpeed <= 0)
                {
                    return 0;
                }
                remaining = refillSpeed - ((elapsed - remainingFreeBoxTime) % refillSpeed);
            }
            return (int)System.Math.Ceiling(remaining);
        }

        public int GetBattleBoxGauge()
        {
            return battleBoxGauge;
        }

        /// <summary>
        /// Locked once all of today's battle boxes are earned: then destroyed towers no longer count.
        /// </summary>
        public bool IsBattleBoxLocked()
        {
            int maximum = MaxBattleBoxCount;
            if (maximum <= 0)
            {
                return false;
            }
            return battleBoxOpenCount >= maximum || battleBoxGauge >= maximum * BattleBoxGaugePerBox;
        }

        public int GetAvailableLootBoxAmount()
        {
            return lootBoxCount;
        }
    }

    /// <summary>
    /// Lookups into the loaded box tables.
    /// </summary>
    public static class Helper
    {
        public static luckyBoxData GetLuckyBoxData(string luckyBoxId)
        {
            luckyBoxData data;
            if (string.IsNullOrEmpty(luckyBoxId) || !GlobalAppData.instance.luckyBoxDictionary.TryGetValue(luckyBoxId, out data))
            {
                return null;
            }
            return data;
        }

        public static boxTypeData GetLuckyBoxTypeData(int type)
        {
            return GlobalAppData.instance.boxTypes.Find(x => x.type == type);
        }

        /// <summary>
        /// The store price of a box type in the given arena: the entry of the highest arena not
        /// above it. -1 when the store does not sell the type there.
        /// </summary>
        public static int GetLuckyBoxPrice(int type, int arena)
        {
            boxStore best = null;
            foreach (boxStore entry in GlobalAppData.instance.boxStoreData)
            {
                if (entry.typeID == type && entry.arena <= arena && (best == null || entry.arena > best.arena))
                {
                    best = entry;
                }
            }
            return best == null ? -1 : best.price;
        }
    }
}
