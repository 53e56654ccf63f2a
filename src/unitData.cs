using Warzone.Helper;

/// <summary>
/// Static unit card definition; stats scale by level through baseData.
/// </summary>
public class unitData : baseData
{
    /// <summary>
    /// hero is enabled for use
    /// </summary>
    public bool bActive
    {
        get;
        set;
    }

    public string name
    {
        get;
        set;
    }

    public string desc
    {
        get;
        set;
    }

    public string unitType
    {
        get;
        set;
    }

    public string entityType
    {
        get;
        set;
    }

    public string cardType
    {
        get;
        set;
    }

    public int count
    {
        get;
        set;
    }

    public float deployTime
    {
        get;
        set;
    }

    public int cost
    {
        get;
        set;
    }

    public float moveSpeed
    {
        get;
        set;
    }

    public int maxHealth
    {
        get;
        set;
    }

    public float lifetime
    {
        get;
        set;
    }

    public string attacks
    {
        get;
        set;
    }

    public int rarity
    {
        get;
        set;
    }

    public string statModEffects
    {
        get;
        set;
    }

    public string statModRange
    {
        get;
        set;
    }

    public string prefabId { get; set; }

    /// <summary>
    /// in meter
    /// </summary>
    public int aggroRange
    {
        get;
        set;
    }

    /// <summary>
    /// Defines how the unit will behave when it's weapon hits a target.
    /// Default will do damage.
    /// </summary>
    public string weaponTargetType
    {
        get;
        set;
    }

    /// <summary>
    /// stop pathfinding at distance to target unit/building/prefab
    /// killFriendly = stop X units and deals instant damage to them (e.g.Paladin )
    /// </summary>
    public float stopAtRange
    {
        get;
        set;
    }

    /// <summary>
    /// heavy units are pushed by collision a little bit (comparison only pick up radius to reduce calculation time)
    /// e.g. HeavyX > Light > DefaultX
    /// </summary>
    public float weight
    {
        get;
        set;
    }

    /// <summary>
    /// This value is used to determine which unit can be unlocked on which arena.
    /// </summary>
    public int arena
    {
        get;
        set;
    }

    /// <summary>
    /// total max health for local player
    /// </summary>
    public int TotalMaxHealthForLocalPlayer
    {
        get
        {
            // The result is discarded. The indexer below still throws KeyNotFoundException if the
            // card is not in the collection.
            GlobalAppData.instance.playerProfile.TestIfCardWithIdIsInCardCollection(uniqueID);
            int level = GlobalAppData.instance.playerProfile.cardCollection[uniqueID].level;
            // Truncates without rounding, unlike TotalMaxHealth. For example 100 at level 3 gives
            // 121.00… which becomes 121, but 121.9 would become 121.
            var value = (int)this.GetLevelSpecificValue(this.maxHealth, level, type: LevelIncreaseType.Power);

            return value;
        }
    }

    /// <summary>
    /// Power curve, rounded: 100 at level 3 gives 121.
    /// </summary>
    public int TotalMaxHealth(int level)
    {
        int value = (int)this.GetLevelSpecificValue(this.maxHealth, level, type: LevelIncreaseType.Power, roundToNearestInt:true);
        return value;
    }

    /// <summary>
    /// total spawn level for local player
    /// </summary>
    public int TotalSpanwLevelForLocalPlayer
    {
        get
        {
            GlobalAppData.instance.playerProfile.TestIfCardWithIdIsInCardCollection(uniqueID);
            int level = GlobalAppData.instance.playerProfile.cardCollection[uniqueID].level;
            return TotalSpawnLevel(level);
        }
    }

    /// <summary>
    /// A spawnLevel of 0 means spawns are not upgraded, so it returns 0 instead of the incremental
    /// value.
    /// </summary>
    public int TotalSpawnLevel(int level)
    {
        if(this.spawnLevel == 0)
        {
            return 0;
        }

        // Incremental: spawnLevel 2 at card level 4 gives 5.
        int value = (int)this.GetLevelSpecificValue(this.spawnLevel, level, type: LevelIncreaseType.Incremental);
        return value;
    }

    public string spawnUnitId
    {
        get;
        set;
    }

    /// <summary>
    /// if spawnLevel is set the spawned unit gets upgraded based on the card upgrades, e.g. spawned by Necromancer (Hammervller, Skeleton) the owner units upgrade level
    /// </summary>
    public int spawnLevel
    {
        get;
        set;
    }

    /// <summary>
    /// amt of minions allowed to exists simultaneously per prefab
    /// </summary>
    public int maxMinions
    {
        get;
        set;
    }

    public string AIInfo
    {
        get;
        set;
    }

    public string onDeathUnitSpawnID { get; set; }

    public string onDeathDamageID { get; set; }

    public float OnDeathDamageDelay { get; set; }

    public bool bComingSoon { get; set; }
}
