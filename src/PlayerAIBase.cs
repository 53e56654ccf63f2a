/*
 * Gives game-playing AIs a shared base. Setup stores the controlled player and subscribes to
 * level, player, area and tower events. The handlers wrap event data into information objects and,
 * while Enabled is true, pass it to abstract reaction methods that a subclass implements.
 * SetupWithData fills the deck, card levels and player stats from bot data, and must run after
 * Setup because it writes to the controlled player. ProgressUpdate throttles the subclass's
 * periodic logic. Utility members let subclasses query the hand, energy, base buildings and units
 * by map area, and PlayCard spawns a unit and updates the hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Serves as basis for an AI that plays GamePlay
/// </summary>
public abstract class PlayerAIBase
{
    /// <summary>
    /// Counted in calls to ProgressUpdate: with 10, UpdateAIBehaviour runs on the 10th, 20th, 30th
    /// call and so on.
    /// </summary>
    private const int FRAMES_BETWEEN_UPDATES = 10;
    private float FramesSinceLastUpdate;

    public int ArenaLevel
    {
        get
        {
            // Read from global app data on first access and cached in _arenaLevel, so later reads
            // return the cached value.
            if (_arenaLevel == null)
                _arenaLevel = GlobalAppData.instance.getArenaLevel();
            return (int)_arenaLevel;
        }
    }
    public int?         _arenaLevel = null;
    protected Player    ControlledPlayer { get; private set; } //! The player this AI is controlling
    public PlayerSlot   ControlledPlayerSlot { get { return ControlledPlayer.Slot; } }
    /// <summary>
    /// Indexes the level's player array by the numeric value of the enemy slot, so that array must
    /// be ordered by slot. It also needs ControlledPlayer, which Setup assigns.
    /// </summary>
    protected Player    EnemyPlayer { get { return Level.Instance.Players[(int)Player.GetEnemySlotForSlot(ControlledPlayer.Slot)]; } }

    public float CurrentEnergyAmount { get { return ControlledPlayer.CurrentEnergyPoints; } }
    public int OwnUnitsInPlay { get { return ControlledPlayer.OwnedEntities.Count; } }
    public int EnemyUnitsInPlay { get { return EnemyPlayer.OwnedEntities.Count; } }
    /// <summary>
    /// True when any own base entity carries this specific id.
    /// </summary>
    public bool HasDominationMiddleTower { get { return ControlledPlayer.BaseEntitites.Find(x => x.EntityId == "ud_7_04") != null; } }

    public List<BaseBuildingInformation> OwnBaseBuildings { get { return GetBaseBuildingsInfoOfPlayer(ControlledPlayer); } }
    public List<BaseBuildingInformation> EnemyBaseBuildings { get { return GetBaseBuildingsInfoOfPlayer(EnemyPlayer); } }

    public BaseBuildingInformation MostTargetedBaseBuilding
    {
        get
        {
            // Each read of OwnBaseBuildings builds a new list, so this getter builds it twice.
            // Returns null when there are no own base buildings, or when even the most targeted
            // one has zero enemy units on it.
            if(OwnBaseBuildings.Count > 0)
            {
                BaseBuildingInformation buildingMostTargetted = OwnBaseBuildings.GetElementWithHighestValue(x => x.EnemyUnitsTargettingThisBaseBuilding.Count);
                if(buildingMostTargetted.EnemyUnitsTargettingThisBaseBuilding.Count > 0)
                {
                    return buildingMostTargetted;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Gates the calls to subclass reactions; Setup sets it to true.
    /// </summary>
    public bool Enabled; //! False if the game is won by one of the players
    protected PlayerDeckHandler DeckHandler;
    /// <summary>
    /// Seconds since level load at the last PlayCard; it stays 0 until the first one.
    /// </summary>
    protected float timeLastUnitSpawned;

    protected List<string>                          OwnDeck { get; set; }
    /// <summary>
    /// Maps unit id to card level. SetupWithData fills it, and CardsInHand reads it.
    /// </summary>
    protected Dictionary<string, int>               CardLevels { get; set; }
    protected Dictionary<string, UnitStatus>        CardUnitStatus { get; set; }

    public List<UnitInformation> CardsInHand
    {
        get
        {
            List<UnitInformation> units = new List<UnitInformation>();
            foreach(string unitId in DeckHandler.PlayerHand)
            {
                // Throws KeyNotFoundException for a hand card without a CardLevels entry, so
                // SetupWithData must have run first. A new list is built on every read.
                UnitInformation info = new UnitInformation(unitId, CardLevels[unitId]);
                units.Add(info);
            }
            return units;
        }
    }

    public UnitInformation NextCard
    {
        get
        {
            // Uses the player's level for the previewed card rather than its CardLevels entry.
            UnitInformation info = new UnitInformation(DeckHandler.PreviewedCard, ControlledPlayer.PlayerLevel);
            return info;
        }
    }

    public virtual void Setup(Player controlledPlayer)
    {
        // ControlledPlayer must be set before EnemyPlayer is read in the aggro subscription below,
        // since EnemyPlayer is found from this player's slot. Level.Instance and
        // MapAreaHandler.Instance must already exist.
        ControlledPlayer = controlledPlayer;

        Level.Instance.OnSyncedPlayerUsedCard += HandleEnemyPlayerUsedCard;
        Level.Instance.OnGameStateChanged += HandleLevelStateChange;
        Level.Instance.OnGameTimeChanged += HandleGameTimeChanged_internal;
        ControlledPlayer.OnNeutralBuildingClaimed += HandlePlayerGainedBaseBuilding;
        ControlledPlayer.OnBaseEntityAdded += HandlePlayerGainedBaseBuilding;
        MapAreaHandler.Instance.OnEntityEnteredArea += HandleEntityEnteredArea;
        EnemyPlayer.OnEntityChangedAggroTarget += HandleEnemyEntityChangedAggroTarget;
        Enabled = true;
    }

    private void HandlePlayerGainedBaseBuilding(PlayerSlot slot, Entity gainedBuilding)
    {
        // Neutral claims and added base entities both come here. HandleBaseBuildingDestroyed
        // removes these three subscriptions again.
        gainedBuilding.Model.OnStartAttacking += HandleTowerStartsShooting;
        gainedBuilding.Model.OnEntityDamaged += HandleTowerDamaged;
        gainedBuilding.Model.OnDestroyed += HandleBaseBuildingDestroyed;
    }

    public virtual void SetupDeck(int handSize)
    {
        DeckHandler = new PlayerDeckHandler();
        // Needs OwnDeck to be set first; the whole deck size is passed along with the hand size.
        DeckHandler.Setup(OwnDeck, OwnDeck.Count, handSize);
    }

    protected virtual void SetupWithData(string dataID)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id.
        multiplayerBotData data = GlobalAppData.instance.allBotDataDictionary[dataID];
        SetupWithData(data);
    }

    /// <summary>Setups the hand and card levels for this AI</summary>
    protected virtual void SetupWithData(multiplayerBotData data)
    {
        // Writes to ControlledPlayer, so Setup must have assigned it.
        ControlledPlayer.HeroId = data.commander;
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name = data.enemyName;
        ControlledPlayer.PlayerLevel = data.enemyLevel;
        // Tournament settings replace the bot's own level with the global tournament level.
        if (GameManager.Instance.CurrentMatchConfig.UseTournamentSettings) {
            ControlledPlayer.PlayerLevel = GlobalAppData.instance.globalVariableDictionary.GetTournamentPlayerLevel();
        }

        // A permanent multiplicative stat mod scales the player's energy generation speed by the
        // bot's multiplier; for example, 1.5 scales it by 1.5.
        StatModDefinition mod = new StatModDefinition
        {
            StatName = "EnergyGenerationSpeed",
            Value = data.enemyEnergyMultiplier,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Multiplicative,
            InfluenceTarget = InfluenceTarget.Player,
            Duration = 0
        };
        ControlledPlayer.AddStatMod(mod, ControlledPlayer.GetPlayerOriginDef());

        // cardview data
        OwnDeck = new List<string>(data.unitData.Split(':'));
        // Unit ids are colon separated. When a special unit is present and non-empty, it is
        // appended last so the level step below can find it at the final index.
        if (data.specialUnit != null && data.specialUnit != "") {
            OwnDeck.Add(data.specialUnit);
        }

        // card level data
        CardLevels = new Dictionary<string, int>();
        string[] levelsStr = data.unitLevel.Split(':');
        // Levels pair with deck entries by position: unitData "a:b" with unitLevel "2:3" gives a→2
        // and b→3. So unitLevel needs one integer per unitData entry, in the same order, and ids
        // must be distinct because Dictionary.Add throws on a duplicate key.
        for (var i = 0; i < levelsStr.Length; i++) {
            var level = int.Parse(levelsStr[i]);
            CardLevels.Add(OwnDeck[i], level);
        }
        if (data.specialUnit != null && data.specialUnit != "") {
            // The special unit sits at the last deck index because it was appended last, and it
            // takes its own level field.
            CardLevels.Add(OwnDeck[OwnDeck.Count - 1], data.specialUnitLevel);
        }

        // Runs last because the deck handler is built from the finished OwnDeck.
        SetupDeck(data.enemyHandSize);
    }

    private void HandleLevelStateChange(GameState newState)
    {
        // Only the Over state triggers cleanup.
        if(newState == GameState.Over)
        {
            CleanUp();
        }
    }

    private void CleanUp()
    {
        // Runs once the match is over, so the AI stops reacting to card plays, state changes and
        // area entries.
        Level.Instance.OnSyncedPlayerUsedCard -= HandleEnemyPlayerUsedCard;
        Level.Instance.OnGameStateChanged -= HandleLevelStateChange;
        MapAreaHandler.Instance.OnEntityEnteredArea -= HandleEntityEnteredArea;
    }
    private void HandleBaseBuildingDestroyed(Entity tower)
    {
        // Removes exactly the three handlers that HandlePlayerGainedBaseBuilding added, including
        // this one.
        tower.Model.OnStartAttacking -= HandleTowerStartsShooting;
        tower.Model.OnEntityDamaged -= HandleTowerDamaged;
        tower.Model.OnDestroyed -= HandleBaseBuildingDestroyed;
    }

    /// <summary>Gets called every update</summary>
    public void ProgressUpdate()
    {
        FramesSinceLastUpdate++;
        // Example: the counter goes 1 through 9 without action; the 10th call resets it to 0 and
        // runs UpdateAIBehaviour.
        if(FramesSinceLastUpdate >= FRAMES_BETWEEN_UPDATES)
        {
            FramesSinceLastUpdate = 0;
            UpdateAIBehaviour();
        }
    }

    public abstract void UpdateAIBehaviour();

    /// <summary>Number of seconds since last unit was spawned.</summary>
    protected float timeSinceLastUnitSpawned() { return (Time.timeSinceLevelLoad - timeLastUnitSpawned); }
    
    /// <summary>Instantiates and represents the passed card on the board, at the passed pos.
    /// Handles overhead operations surrounding playing the card, like removing it from hand.
    /// </summary>
    protected virtual Entity PlayCard(UnitInformation unitInfo, Vector2 pos)
    {
        // The timestamp is taken before the checks, so timeSinceLastUnitSpawned resets on every
        // attempt.
        timeLastUnitSpawned = Time.timeSinceLevelLoad;

        // The hand and energy checks only log warnings; the unit is spawned and the card played
        // either way.
        if(!DeckHandler.PlayerHand.Contains(unitInfo.UniqueID))
        {
            Debug.LogWarning("PlayerAIBase: AI is trying to play a card that is not in its hand: " + unitInfo.UniqueID);
        }

        if(ControlledPlayer.CurrentEnergyPoints < unitInfo.TotalCost)
        {
            Debug.LogWarning("PlayerAIBase: AI is trying to play a card without having enough energy: " + unitInfo.UniqueID);
        }

        Entity entity = Level.Instance.AddEntitiesForPlayerAtPos(unitInfo.UniqueID, ControlledPlayerSlot, pos, unitInfo.UnitLevel);
        // After spawning, the card leaves the hand, and the AI's own reaction is called with its
        // own player. Subclasses must therefore tell their own plays apart from enemy plays.
        DeckHandler.HandleCardPlayed(unitInfo.UniqueID);
        HandlePlayerUsedCard_internal(ControlledPlayer, unitInfo);
        return entity;
    }

    private void HandleEnemyPlayerUsedCard(PlayerSlot slot, string cardId, int level)
    {
        // The level event reports every player's cards. Only the enemy's are handled here, because
        // own plays are reported directly from PlayCard.
        if(slot == EnemyPlayer.Slot)
        {
            UnitInformation unitInfo = new UnitInformation(cardId, level);
            // The coroutine runs on Level.Instance because this class is not a MonoBehaviour and
            // cannot start one itself.
            Level.Instance.StartCoroutine(Co_WaitBeforeReacting(()=>HandlePlayerUsedCard_internal(EnemyPlayer, unitInfo)));
        }
    }

    private IEnumerator Co_WaitBeforeReacting(Action afterWaitCallback)
    {
        // Float Random.Range gives a delay from 0.5 to 1.5 seconds, inclusive. Enabled is checked
        // only after the wait, in HandlePlayerUsedCard_internal.
        var waitTime = UnityEngine.Random.Range(0.5f, 1.5f);
        yield return new WaitForSeconds(waitTime);
        afterWaitCallback.Invoke();
    }

    private void HandlePlayerUsedCard_internal(Player player, UnitInformation unitInfo)
    {
        if(Enabled)
        {
            HandlePlayerUsedCard(player, unitInfo);
        }
    }
    protected abstract void HandlePlayerUsedCard(Player player, UnitInformation unitInfo);

    #region Entity Events
    private void HandleTowerStartsShooting(Entity towerShooting)
    {
        // EnemyPlayer is passed as the side whose units may be targeting this tower. The info
        // object is built even while disabled.
        BaseBuildingInformation baseBuildingInfo = new BaseBuildingInformation(towerShooting, EnemyPlayer);
        if(!Enabled) { return; }
        HandleOwnBaseBuildingStartsShooting(baseBuildingInfo);
    }

    private void HandleTowerDamaged(Entity tower, float damageVal, bool selfDamage)
    {
        BaseBuildingInformation baseBuildingInfo = new BaseBuildingInformation(tower, EnemyPlayer);
        if(!Enabled) { return; }
        HandleOwnBaseBuildingDamaged(baseBuildingInfo);
    }

    private void HandleEnemyEntityChangedAggroTarget(Entity entity, Entity newTargetEntity)
    {
        // Only reacts when an enemy unit switches its target to one of this AI's base buildings.
        bool targetedBaseBuilding = ControlledPlayer.BaseEntitites.Contains(newTargetEntity);
        if(targetedBaseBuilding)
        {
            BaseBuildingInformation baseInfo = new BaseBuildingInformation(newTargetEntity, EnemyPlayer);
            if(!Enabled) { return; }
            HandleOwnBaseBuildingIsAggroedByUnit(baseInfo);
        }
    }

    private void HandleEntityEnteredArea(Entity entity, AreaPosition pos)
    {
        UnitInformation newUnitInfo = new UnitInformation(entity);
        if(!Enabled) { return; }
        HandleUnitEnteredAreaAtPos(newUnitInfo, pos);
    }
    private void HandleGameTimeChanged_internal(float newGameTime)
    {
        if(!Enabled) { return; }
        HandleGameTimeChanged(newGameTime);
    }

    #endregion
    protected abstract void HandleOwnBaseBuildingStartsShooting(BaseBuildingInformation baseBuildingInfo);
    protected abstract void HandleOwnBaseBuildingDamaged(BaseBuildingInformation baseBuildingInfo);
    protected abstract void HandleOwnBaseBuildingIsAggroedByUnit(BaseBuildingInformation baseInfo);
    protected abstract void HandleUnitEnteredAreaAtPos(UnitInformation newUnitInfo, AreaPosition pos);
    protected abstract void HandleGameTimeChanged(float newGameTime);

    #region Utility Methods
    protected UnitGroupInformation GetUnitsOnAreaForPlayer(AreaPosition pos, PlayerSlot slot)
    {
        // Areas come from MapAreaHandler's flag query, so pos can combine several areas, and
        // duplicates from overlapping areas are kept.
        List<Entity> unitsInArea = MapAreaHandler.Instance.GetEntitiesInAreaPos(pos);
        List<Entity> matchingEntities = unitsInArea.FindAll(
            x => x.Model.PlayerSlotBelongingTo == slot
            );
        return new UnitGroupInformation(matchingEntities);
    }
    protected UnitGroupInformation GetUnitsOnArea(AreaPosition pos)
    {
        List<Entity> unitsInArea = MapAreaHandler.Instance.GetEntitiesInAreaPos(pos);
        return new UnitGroupInformation(unitsInArea);
    }
    protected List<UnitInformation> GetPlayableCardUnitInfosOfType(UnitStatus type)
    {
        List<UnitInformation> correctTypedInfos = new List<UnitInformation>();
        foreach(UnitInformation info in CardsInHand)
        {
            // Energy is truncated to int before the comparison: with 4.9 energy, a card costing 5
            // is skipped and one costing 4 is kept.
            if(info.TotalCost > (int)ControlledPlayer.CurrentEnergyPoints)
                continue;

            if(info.UnitStatus == type)
            {
                correctTypedInfos.Add(info);
            }
        }
        return correctTypedInfos;
    }

    private List<BaseBuildingInformation> GetBaseBuildingsInfoOfPlayer(Player player)
    {
        List<BaseBuildingInformation> playerBaseBuildings = new List<BaseBuildingInformation>();
        foreach(Entity entity in player.BaseEntitites)
        {
            // Each building is paired with the opponent of its owner, found by slot, whether
            // player is this AI or its enemy.
            BaseBuildingInformation newBaseBuildingInfo = new BaseBuildingInformation(entity, Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(player.Slot)));
            playerBaseBuildings.Add(newBaseBuildingInfo);
        }
        return playerBaseBuildings;
    }
    #endregion


    #region Normal game Reaction Utils
    
    public void SpawnRandomUnit()
    {
        string[] cardIds = new string[] { "ud_1_01" };
        // The candidate array holds one id, and integer Range excludes its upper bound, so
        // Range(0, 1) always picks index 0.
        int idIndex = UnityEngine.Random.Range(0, cardIds.Length);
        string cardId = cardIds[idIndex];

        Vector3 spawnPos = CreateRandomSpawnPos();
        // Spawns at level 1 without going through PlayCard, so the hand, the spawn timestamp and
        // the own-card reaction are left unchanged.
        Level.Instance.AddEntitiesForPlayerAtPos(cardId, ControlledPlayerSlot, spawnPos, 1);
    }

    protected Vector3 CreateRandomSpawnPos()
    {
        float edgeOffset = 6f; // how many tiles from the edge the random generation should be centered around
        float spawnPointRangeY = 2f;
        float spawnPointRangeZ = 13f;
        Vector3 randomSpawnPoint = Vector3.zero;
        // x is drawn from -6 to 6 and y from 2 to 13, whatever the range variables are called; one
        // draw might give (3.2, 7.5, 0.1).
        randomSpawnPoint.x = UnityEngine.Random.Range(-edgeOffset, edgeOffset);
        randomSpawnPoint.y = UnityEngine.Random.Range(spawnPointRangeY, spawnPointRangeZ);
        randomSpawnPoint.z = .1f; // zWord (vertical world position - it's not z in this game)
        return randomSpawnPoint;
    }
    #endregion
}
