/*
 * Tracks one side of a match: its energy pool, hero energy and hero mechanic, battle points and
 * owned entities, and republishes their changes through public Action fields. Setup must run
 * first. It builds the stat mod system that supplies energy generation speed and maximum energy,
 * and it picks the hero mechanic. UpdatePlayer then adds energy by elapsed frame time, ticks stat
 * mods and advances the AI. AddEntity sorts each new entity by its id into base, base tower or
 * neutral building handling, and the matching destroy handlers update BaseDestroyed,
 * DestroyedBaseTowersCnt and OwnedNeutralBuildingsCnt before raising the events that match
 * conditions react to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Players funktioniert genau wie eine Einheit. Nur das alle Eigenschaften zentralisiert sind (Command-Points, Entities auf dem Feld etc).
/// </summary>
public class Player {
    private const string LOG_TAG = "Player";
    #region Enums

    public enum Faction { None, Player1, Player2, Observer }

    #endregion

    public PlayerSlot Slot;
    public PlayerType Type;
    /// <summary>
    /// Used as the exponent PlayerLevel-1 for hero energy speed, so level 1 applies no scaling.
    /// </summary>
    public int PlayerLevel = 0;

    //common Stats
    public List<Entity> OwnedEntities = null;
    public string UserName = null;
    /// <summary>
    /// Created in Setup; EnergyGenerationSpeed, MaxEnergyPoints and HeroEnergieGenerationSpeed all
    /// read from it, so they need Setup to have run.
    /// </summary>
    private StatModSystem StatModSystem = null;

    public int BattlePointsCount = 0;
    /// <summary>
    /// Every event field starts with an empty handler so it can be invoked directly; because these
    /// are public fields, assigning with = instead of += replaces all listeners.
    /// </summary>
    public System.Action<float> OnEnergyPointsChanged = (float newValue) => { };
    public System.Action<float> OnEnergyFilledUp = (float fillUpVal) => { };
    public System.Action<Player> OnOwnUnitDied = (Player player) => { };
    public System.Action<Entity, float, bool> OnUnitDamaged = (Entity damgedEntity, float damageAmount, bool selfDamage) => { };
    public System.Action<PlayerSlot> OnBaseDestroyed = (PlayerSlot slot) => {};
    public System.Action<float> OnHeroEnergyChanged = (float newValue) => {};
    public System.Action<float> OnMaxEnergyChanged = (float newValue) => { };
    /// <summary>
    /// The float argument is the running count of this player's destroyed base towers.
    /// </summary>
    public System.Action<PlayerSlot, float> OnBaseTowerDestroyed = (PlayerSlot slot, float newValue) => {};
    public System.Action<PlayerSlot, Entity> OnNeutralBuildingClaimed = (PlayerSlot slot, Entity entity) => { };
    public System.Action<Entity> OnNeutralBuildingLost = (Entity entity) => { };
    public System.Action<OriginDefinition> OnGainedEnergyFromStatMod = (OriginDefinition origin) => { };
    public System.Action<int> OnBattlePointsAmountChanged = (int newValue) => { };
    public System.Action<Entity, Entity, float, WeaponConfig> OnUnitShooting = (Entity entityShooting, Entity targetEntity, float damageDealt, WeaponConfig totalDamage) => { };
    public System.Action<PlayerSlot, Entity> OnBaseEntityAdded = (PlayerSlot slot, Entity entity) => { };
    public System.Action<Entity, Entity> OnEntityChangedAggroTarget = (Entity entity, Entity newTarget) => { };

    /// <summary>
    /// Setup does not reset this starting value. It is capped at MaxEnergyPoints only when changed
    /// through AdjustEnergyPoints.
    /// </summary>
    public float CurrentEnergyPoints = 6.5f;
    /// <summary>
    /// Overwritten from config in Setup before the base generation mod is built from it.
    /// </summary>
    private float EnergyGenSpeedBase = 0.5f;
    /// <summary>
    /// Value the stat mod system reports for this stat, which includes the base mod added in Setup
    /// and any later bonus mods.
    /// </summary>
    private float EnergyGenerationSpeed { 
        get { return StatModSystem.GetStatValue("EnergyGenerationSpeed"); }
    }
    public float MaxEnergyPoints { get { return StatModSystem.GetStatValue("MaxEnergyPoints"); } }

    //Hero
    public float HeroEnergy = 0f;
    public bool HeroEnergyFull = false;
    public float MaxHeroEnergy = 0f;
    public string HeroId;
    public IHeroMechanic HeroMechanic = null;
    /// <summary>
    /// Scales the stat by the mechanic's per-level multiplier raised to PlayerLevel-1; for example,
    /// stat 2 with multiplier 1.1 at level 3 gives 2 × 1.21 = 2.42.
    /// </summary>
    public float HeroEnergieGenerationSpeed { get {
            return StatModSystem.GetStatValue("HeroEnergyGenerationSpeed") * Mathf.Pow(HeroMechanic.HeroPercentageLevelMultiplikator, PlayerLevel-1);
        }
    }

    /// <summary>
    /// True once at least the first charge threshold is reached and neither a real nor a ghost hero
    /// is on the field.
    /// </summary>
    public bool CanPlayHeroUnit { get {
            return HeroUnitStage > 0 && !(HasHeroUnitOnField || HasGhostHeroOnField);
        }
    }
    public bool HasHeroUnitOnField = false;
    public bool HasGhostHeroOnField = false;
    public Action OnHeroEnergyFilledUp = () => { };
    public Action OnPlayedHeroUnit = () => { };


    /// <summary>
    /// Scans the thresholds from the last one down and returns the 1-based index of the first one
    /// reached, comparing HeroEnergy as a 0–1 fraction. For example, thresholds [0.5, 1.0] give 1
    /// at HeroEnergy 60, 2 at 100 and 0 below 50.
    /// </summary>
    public int HeroUnitStage {
        get {
            for (int i = HeroMechanic.HeroChargeThresholds.Count - 1; i >= 0; i--) {
                if (HeroEnergy / 100 >= HeroMechanic.HeroChargeThresholds[i]) {
                    return i + 1;
                }
            }
            return 0;
        }
    }

    //PlayerType AI
    public PlayerAIBase AI = null;

    //Playertype Player
    public bool BaseDestroyed;
    /// <summary>
    /// Number of this player's own base towers lost so far; match conditions compare it between
    /// players.
    /// </summary>
    public int DestroyedBaseTowersCnt;
    /// <summary>
    /// Incremented in AddEntity for each claimed neutral building id and decremented in
    /// HandleNeutralBuildingLost.
    /// </summary>
    public int OwnedNeutralBuildingsCnt;
    public List<DropZoneDefinition> DropZoneDefs = null;

    /// <summary>
    /// Null once the base has been destroyed, because HandleBaseDestroyed removes it from
    /// BaseEntitites.
    /// </summary>
    public Entity MainBase { get { return BaseEntitites.Find(x => x.EntityId == "ud_0_01"); } }
    /// <summary>
    /// Builds a new list on every read, so changes to it do not affect BaseEntitites.
    /// </summary>
    public List<Entity> TowerEntities {
        get {
            List<Entity> towers = new List<Entity>();
            foreach (Entity entity in BaseEntitites) {
                if (entity.EntityId == "ud_0_02") {
                    towers.Add(entity);
                }
            }
            return towers;
        }
    }

    public bool InGame;
    /// <summary>
    /// Holds the base, towers and ud_7_01 buildings, but not the other neutral building ids.
    /// </summary>
    public List<Entity> BaseEntitites;

    /// <summary>
    /// When set, SetEnergyPoints pins energy to 10 regardless of the requested amount or the
    /// maximum.
    /// </summary>
    public bool UnlimitedEnergy;

    #region Public Methods

    /// <summary>
    /// Order matters here. EnergyGenSpeedBase must be copied before GetBaseEnergyGenSpeedStatMod
    /// reads it, and the stat system with its base mods must exist before SetupHero adds hero mods.
    /// overrideHeroId is applied only for non-AI players.
    /// </summary>
    public void Setup(PlayerConfig config, int playerLevel, string overrideHeroId = "") {
        PlayerLevel = playerLevel;
        EnergyGenSpeedBase = config.EnergyGenSpeedBase;
        MaxHeroEnergy = config.MaxHeroEnergy;
        Slot = config.Slot;
        Type = config.Type;
        DestroyedBaseTowersCnt = 0;
        DropZoneDefs = config.DropZones;
        OwnedNeutralBuildingsCnt = 0;
        InGame = true;
        BaseEntitites = new List<Entity>();

        Level.Instance.OnOvertimeBegan += HandleOvertimeBegan;

        // An existing list is kept, so entities added before Setup are not cleared.
        if (OwnedEntities == null) {
            OwnedEntities = new List<Entity>();
        }
        StatModSystem = new StatModSystem();

        StatModDefinition baseEnergyGenSpeed = GetBaseEnergyGenSpeedStatMod();
        StatModSystem.AddStatMod(baseEnergyGenSpeed, GetPlayerOriginDef());

        StatModDefinition baseMaxEnergy = GetBaseMaxEnergyStatMod(config.MaxEnergyPoints);
        StatModSystem.AddStatMod(baseMaxEnergy, GetPlayerOriginDef());

        StatModSystem.OnStatModTicked += HandleStatModTicked;
        StatModSystem.OnStatModValueChanged += HandleStatModValueChanged;



        // AI players get an EntireAI and no HeroId here, so SetupHero falls back to the default
        // id.
        if (Type == PlayerType.AI) {
            AI = new EntireAI();
            AI.Setup(this);
        } else {
            // A human player's hero comes from the general of the currently selected hand, unless
            // a non-empty override is given.
            string heroId = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].generalID;
            if (overrideHeroId != string.Empty) {
                heroId = overrideHeroId;
            }
            HeroId = heroId;

            // In single player, a multiplicative mod from the mission's bot data scales energy
            // generation; a mission id missing from the dictionary makes the indexer throw.
            if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.SinglePlayer) {
                multiplayerBotData botEnemyData = GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.CurrentMatchConfig.MissionId];
                StatModDefinition botRoundHealth = new StatModDefinition { StatName = "EnergyGenerationSpeed", Value = botEnemyData.playerEnergyMultiplier, Type = StatModType.Permanent, InfluenceType = StatModInfluenceType.Multiplicative, InfluenceTarget = InfluenceTarget.Player, Duration = 0f };
                StatModSystem.AddStatMod(botRoundHealth, GetPlayerOriginDef());
            }

        }
        SetupHero();
    }

    private void HandleOvertimeBegan() {
    }

    /// <summary>
    /// Each call raises hero energy through the mechanic and adds one more ×1.5 multiplicative
    /// generation mod, so the bonuses accumulate across calls.
    /// </summary>
    public void OneMinuteEnergyGenSpeedBoni() {
        HeroMechanic.IncreaseHeroEnergie();
        AddEnergyGenBonusStatMod();
    }

    private void AddEnergyGenBonusStatMod() {
        // Starts from the base mod's shape, then turns it into a 1.5 multiplier instead of an
        // additive base value.
        StatModDefinition baseEnergyGenSpeed = GetBaseEnergyGenSpeedStatMod();
        baseEnergyGenSpeed.Value = 1.5f;
        baseEnergyGenSpeed.InfluenceType = StatModInfluenceType.Multiplicative;

        AddStatMod(baseEnergyGenSpeed, GetPlayerOriginDef());
    }

    /// <summary>
    /// Only EnergyOverTime ticks change energy, and they go through AdjustEnergyPoints so the
    /// maximum cap still applies.
    /// </summary>
    private void HandleStatModTicked(IStatMod statMod, OriginDefinition origin) {
        if (statMod.StatName == "EnergyOverTime") {
            AdjustEnergyPoints(statMod.Value);
            OnGainedEnergyFromStatMod(origin);
        }
    }

    private void HandleStatModValueChanged(string statName, float statValue) {
        if (statName == "MaxEnergyPoints") {
            OnMaxEnergyChanged(statValue);
        }
    }

    #region Private Methods

    private void SetupHero() {
        //Set a default id if its null
        if (HeroId == null || HeroId == string.Empty) {
            HeroId = "cd_0_001";
        }

        SetupHeroMechanic(HeroId);
    }

    /// <summary>
    /// In single player with a mission id, Player2 gets the mission's enemy multiplier and every
    /// other slot gets the player multiplier, added as a multiplicative hero energy speed mod.
    /// Calling this again adds another such mod.
    /// </summary>
    public void SetupHeroMechanic(string heroID) {
        HeroMechanic = GetHeroMechanicForGeneral(heroID);
        HeroMechanic.Setup(this, heroID);

        if (GameManager.IsSinglePlayer && GameManager.Instance.CurrentMatchConfig.MissionId != null && GameManager.Instance.CurrentMatchConfig.MissionId != string.Empty) {
            string missionID = GameManager.Instance.CurrentMatchConfig.MissionId;
            float missionHeroEnergyGenMultiplier = GlobalAppData.instance.missionDataDictionary[missionID].playerHeroEnergyMultiplier;

            if (this.Slot == PlayerSlot.Player2) {
                missionHeroEnergyGenMultiplier = GlobalAppData.instance.missionDataDictionary[missionID].enemyHeroEnergyMultiplier;
            }

            StatModDefinition missionHeroEnergyGenMult = HeroMechanicBase.GetHeroEnergyGenerationSpeedWithValue(missionHeroEnergyGenMultiplier);
            missionHeroEnergyGenMult.InfluenceType = StatModInfluenceType.Multiplicative;
            StatModSystem.AddStatMod(missionHeroEnergyGenMult, GetPlayerOriginDef());
        }
    }

    /// <summary>
    /// Any id not listed here gets an EmpyHeroMechanic.
    /// </summary>
    private IHeroMechanic GetHeroMechanicForGeneral(string generalID) {
        switch (generalID) {
            case "cd_0_001": {
                    return new HeroMechanicUnitsReceiveDamage();
                }
            case "cd_0_002": {
                    return new HeroMechanicRessourceCollected();
                }
            case "cd_0_003": {
                    return new HeroMechanicUnitsDied();
                }
            case "cd_0_004": {
                    return new HeroMechanicUnitsProduced();
                }
            case "cd_0_005": {
                    return new HeroMechanicSpellDamageDone();
                }
            case "cd_0_007": {
                    return new HeroMechanicDamageDone();
                }
        }
        return new EmpyHeroMechanic();
    }

    #endregion

    #region Unit related

    private void HandleSpellDamageDealtTo(int damageValue) {
        OnUnitReceivedSpellDamage(damageValue);
    }

    public System.Action<int> OnUnitReceivedSpellDamage = (int spellDamageAmount) => { };

    public Action OnEntitySpawnedByUnit = () => { };

    private void HandleEntityChangedAggroTarget(Entity entity, Entity newTarget) {
        OnEntityChangedAggroTarget.Invoke(entity, newTarget);
    }

    /// <summary>
    /// Hero units are handled before the ghost check, so a ghost hero still sets
    /// HasGhostHeroOnField and resets hero energy when dropped. Ghosts then return early and are
    /// neither owned, counted nor subscribed. Non-ghost hero placement raises OnPlayedHeroUnit.
    /// </summary>
    public void AddEntity(Entity entity) {
        if (HeroMechanic.StringEqualsAnyHeroUnitId(entity.EntityId)) {
            entity.Model.OnEntityDropped += () => SetHeroEnergy(0);
            entity.Model.OnInstantDestroy += (Entity heroEntity) => {
                HasHeroUnitOnField = false;
                HasGhostHeroOnField = false;
            };
            entity.Model.OnDestroyed += (Entity x) => {
                HasHeroUnitOnField = false;
                HasGhostHeroOnField = false;
            };
            
            if (!entity.Model.IsGhost) {
                OnPlayedHeroUnit();
                HasHeroUnitOnField = true;
            }
            else {
                HasGhostHeroOnField = true;
            }
        }
        
        if (entity.Model.IsGhost) {
            return;
        }

        OwnedEntities.Add(entity);
        entity.Model.OnEntityDamaged += OnUnitDamaged;
        entity.Model.OnSpellDamageDealtTo += HandleSpellDamageDealtTo;
        entity.Model.OnDestroyed += RemoveEntity;
        entity.Model.OnShooting += HandleUnitShooting;
        entity.Model.OnAggroTargetChanged += HandleEntityChangedAggroTarget;
        
        // The base entity gets both RemoveEntity and HandleBaseDestroyed on destruction.
        if (entity.EntityId == "ud_0_01") {
            //Set OnDestroyCallback for Base and Bunker
            entity.Model.OnDestroyed += HandleBaseDestroyed;
            BaseEntitites.Add(entity);
            OnBaseEntityAdded(Slot, entity);
        } 
        else if (entity.EntityId == "ud_0_02") {
            entity.Model.OnDestroyed += HandleBunkerDestroyed;
            BaseEntitites.Add(entity);
            OnBaseEntityAdded(Slot, entity);
        }
        else if (entity.EntityId == "ud_7_01") {
            // The counter is raised before OnNeutralBuildingClaimed, so listeners such as match
            // conditions see the new count.
            OwnedNeutralBuildingsCnt++;
            BaseEntitites.Add(entity);
            OnNeutralBuildingClaimed(Slot, entity);
            entity.Model.OnDestroyed += HandleNeutralBuildingLost;
            // Claimed neutral buildings stop reporting damage through OnUnitDamaged.
            entity.Model.OnEntityDamaged -= OnUnitDamaged;
        }
        else if (entity.EntityId == "ud_7_02_1") {
            OwnedNeutralBuildingsCnt++;
            OnNeutralBuildingClaimed(Slot, entity);
            entity.Model.OnDestroyed += HandleNeutralBuildingLost;
            entity.Model.OnEntityDamaged -= OnUnitDamaged;
        }
        else if (entity.EntityId == "ud_7_02_2") {
            OwnedNeutralBuildingsCnt++;
            OnNeutralBuildingClaimed(Slot, entity);
            entity.Model.OnDestroyed += HandleNeutralBuildingLost;
            entity.Model.OnEntityDamaged -= OnUnitDamaged;
        }
        else if (entity.EntityId == "ud_7_04") {
            OwnedNeutralBuildingsCnt++;
            OnNeutralBuildingClaimed(Slot, entity);
            entity.Model.OnDestroyed += HandleNeutralBuildingLost;
            entity.Model.OnEntityDamaged -= OnUnitDamaged;
        }
    }



    /// <summary>
    /// Reports the weapon's effect value capped at the target's current health; for example, a
    /// 40-damage shot at a target with 25 health reports 25.
    /// </summary>
    private void HandleUnitShooting(AttackHandler handler) {
        var realDamagePossible = Mathf.Min(handler.CurrentAttackTarget.Model.CurrentHealth.AsFloat(), handler.AttackConfig.WeaponEffectDefinition.EffectValue);
        OnUnitShooting(handler.EntityBelongingTo, handler.CurrentAttackTarget, realDamagePossible, handler.AttackConfig);
    }

    /// <summary>
    /// Remove does nothing for neutral ids that were never added to BaseEntitites. The counter
    /// drops after OnNeutralBuildingLost, so its listeners still see the old count.
    /// </summary>
    private void HandleNeutralBuildingLost(Entity entity) {
        BaseEntitites.Remove(entity);
        entity.Model.OnDestroyed -= HandleNeutralBuildingLost;
        OnNeutralBuildingLost(entity);
        OwnedNeutralBuildingsCnt--;
    }

    /// <summary>
    /// Undoes the subscriptions from AddEntity and notifies listeners that one of this player's
    /// units is gone.
    /// </summary>
    public void RemoveEntity(Entity entity) {
        entity.Model.OnEntityDamaged -= OnUnitDamaged;
        entity.Model.OnDestroyed -= RemoveEntity;
        entity.Model.OnShooting -= HandleUnitShooting;
        entity.Model.OnAggroTargetChanged -= HandleEntityChangedAggroTarget;

        OwnedEntities.Remove(entity);
        OnOwnUnitDied(this);
    }



    /// <summary>
    /// The flag is set before the event, so match conditions evaluated from OnBaseDestroyed already
    /// see it.
    /// </summary>
    public void HandleBaseDestroyed(Entity playerBaseEntity) {
        BaseDestroyed = true;
        BaseEntitites.Remove(playerBaseEntity);
        OnBaseDestroyed(Slot);
    }

    /// <summary>
    /// The count is raised before the event and passed along with it.
    /// </summary>
    public void HandleBunkerDestroyed(Entity bunkerEntity) {
        DestroyedBaseTowersCnt += 1;
        BaseEntitites.Remove(bunkerEntity);
        OnBaseTowerDestroyed(Slot, DestroyedBaseTowersCnt);
    }

    /// <summary>
    /// Kills the base by dealing damage equal to its current health, which leads to its destroy
    /// callbacks.
    /// </summary>
    public void DestroyBase() {
        Entity playerBaseEntity = OwnedEntities.Find(x => x.EntityId == "ud_0_01");
        playerBaseEntity.Model.AdjustHealth(-playerBaseEntity.Model.CurrentHealth.AsFloat(), false);
    }
    #endregion

    /// <summary>
    /// Both battle point setters raise OnBattlePointsAmountChanged with the resulting total.
    /// </summary>
    public void SetBattlePoints(int amount) {
        BattlePointsCount = amount;
        OnBattlePointsAmountChanged(BattlePointsCount);
    }

    public void AddBattlePoints(int change) {
        BattlePointsCount += change;
        OnBattlePointsAmountChanged(BattlePointsCount);
    }

    /// <summary>
    /// Additive permanent mod that sets the baseline for MaxEnergyPoints from config.
    /// </summary>
    private StatModDefinition GetBaseMaxEnergyStatMod(int energyPoints) {
        return new StatModDefinition() {
            StatName = "MaxEnergyPoints",
            Value = energyPoints,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Additional,
            Duration = 0f
        };
    }

    private StatModDefinition GetBaseEnergyGenSpeedStatMod() {
        return new StatModDefinition() {
            StatName = "EnergyGenerationSpeed",
            Value = EnergyGenSpeedBase,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Additional,
            Duration = 0f
        };
    }

    /// <summary>
    /// Energy is added first using the current stats, then stat mods tick, then the AI runs, and
    /// only for AI players.
    /// </summary>
    public void UpdatePlayer() {
        UpdateEnergyPoints();
        StatModSystem.Update();

        if (Type == PlayerType.AI) {
            AI.ProgressUpdate();
        }
    }

    private void UpdateEnergyPoints() {
        // Gain is frame time times speed; for example, 0.5 per second over a 0.02 s frame gives
        // 0.01. OnEnergyFilledUp reports the raw gain even when the cap absorbs it.
        float gainedPoints = Time.deltaTime * EnergyGenerationSpeed;
        OnEnergyFilledUp(gainedPoints);
        AdjustEnergyPoints(gainedPoints);
    }

    /// <summary>
    /// Caps only the upper end, so negative values such as entity costs can take energy below zero.
    /// </summary>
    public void AdjustEnergyPoints(float value) {
        float newCommandoPointsAmount = Mathf.Min(MaxEnergyPoints, CurrentEnergyPoints + value);
        SetEnergyPoints(newCommandoPointsAmount);
    }

    /// <summary>
    /// No cap is applied here; callers that need the maximum use AdjustEnergyPoints.
    /// </summary>
    public void SetEnergyPoints(float newCommandoPointsAmount) {
        CurrentEnergyPoints = newCommandoPointsAmount;
        if (UnlimitedEnergy) {
            CurrentEnergyPoints = 10;
        }
        OnEnergyPointsChanged(CurrentEnergyPoints);
    }

    public void PayForEntity(Entity entity) {
        AdjustEnergyPoints(-entity.Model.CPCost);
    }

    public void AddStatMod(StatModDefinition statModDef, OriginDefinition origin) {
        StatModSystem.AddStatMod(statModDef, origin);
    }

    public void RemoveStatMod(StatModDefinition statModDef) {
        StatModSystem.RemoveStatMod(statModDef);
    }

    /// <summary>
    /// Adds one step of the current generation speed, with the result clamped to 0–100.
    /// </summary>
    public void FillupHeroEnergy() {
        float newAmount = HeroEnergy + HeroEnergieGenerationSpeed;
        newAmount = Mathf.Clamp(newAmount, 0, 100);
        SetHeroEnergy(newAmount);
    }

    /// <summary>
    /// Adds the generation speed multiplied by amount, with the result clamped to 0–100.
    /// </summary>
    public void FillupHeroEnergyRelativeByAmount(float amount) {
        float newAmount = HeroEnergy + HeroEnergieGenerationSpeed * amount;
        newAmount = Mathf.Clamp(newAmount, 0, 100);
        SetHeroEnergy(newAmount);
    }

    public void FillupHeroEnergyByAmount(float amount) {
        float newAmount = HeroEnergy + amount;
        newAmount = Mathf.Clamp(newAmount, 0, 100);
        SetHeroEnergy(newAmount);
    }

    /// <summary>
    /// Does not clamp. OnHeroEnergyFilledUp fires only when energy crosses into 100 or more, and
    /// any drop below 100 clears the flag so it can fire again.
    /// </summary>
    public void SetHeroEnergy(float amount) {
        HeroEnergy = amount;
        OnHeroEnergyChanged(amount);

        if (amount >= 100) {
            if (!HeroEnergyFull) {
                HeroEnergyFull = true;
                OnHeroEnergyFilledUp();
            }
        }
        else {
            HeroEnergyFull = false;
        }
    }

    /// <summary>
    /// Returns a new origin on each call, tagged with this player.
    /// </summary>
    public OriginDefinition GetPlayerOriginDef() {
        return new OriginDefinition() {
            Type = OriginType.Player,
            OriginPlayer = this
        };
    }

    public void FireOnUnitSpawnedByEntity() {
        OnEntitySpawnedByUnit();
    }

    public void Destroy() {
        HeroMechanic.Destroy();
    }

    #endregion

    #region Statics

    public static PlayerSlot GetEnemySlotForSlot(PlayerSlot mySlot) {
        // Maps underlying value 0 to 1 and 1 to 0.
        return (PlayerSlot) (1 - (int) mySlot);
    }

    public static int GetPlayerIntForSlot(PlayerSlot slot) {
        // Returns 1 for the GameManager's PlayerFaction slot and 2 for any other slot.
        return (slot == GameManager.Instance.PlayerFaction) ? 1 : 2;
    }

    #endregion
}
