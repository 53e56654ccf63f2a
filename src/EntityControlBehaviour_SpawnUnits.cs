/*
 * Spawns the configured unit type at spawnUnitPosition through a UnitSpawner. The spawner is given
 * GetSpawnUnitLevel for the level and HandleLevelCreatedEntity for each created entity. A spawn
 * comes from a "SpawnUnit" stat-mod tick when SpawnTriggerType is OnSpawnInterval, from
 * HandleAnimationEventReceived when it is OnAnimationEvent, and from deployment when SpawnOnDeploy
 * is set. Subclasses override the created-entity and tick handlers, as the minion hangar does.
 */
using UnityEngine;
using Warzone.DefinitionStructs.Enums;

public class EntityControlBehaviour_SpawnUnits : EntityBehaviourBase<EntityController>
{
    public Transform spawnUnitPosition;
    public SpawnTriggerType SpawnTriggerType;
    public bool SpawnOnDeploy = true;
    private Player PlayerBelongingTo;
    private UnitSpawner UnitSpawner;

    public override string BehaviourId
    {
        get
        {
            return "SpawnUnits";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnStatModSystemTick += HandleStatModTicked;

        PlayerBelongingTo = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);

        UnitSpawner = new UnitSpawner();
        UnitSpawner.Setup(Model.OwnEntity, GetSpawnUnitLevel, HandleLevelCreatedEntity);
    }

    protected virtual void HandleLevelCreatedEntity(Entity createdEntity)
    {
        // By default the new entity is marked to use building spawn and its drop call is fired.
        createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseBuildingSpawn, true);
        createdEntity.Model.FireOnSpecificDropCall();
    }

    protected virtual void HandleStatModTicked(string statName, float statValue)
    {
        // A disabled behaviour ignores spawn ticks at this level.
        if (!IsEnabled)
        {
            return;
        }

        if (statName == "SpawnUnit" && SpawnTriggerType == SpawnTriggerType.OnSpawnInterval)
        {
            SpawnUnit();
        }
    }

    public void HandleAnimationEventReceived()
	{
        if (SpawnTriggerType == SpawnTriggerType.OnAnimationEvent)
		{
            SpawnUnit();
		}
    }

    protected void SpawnUnit()
    {
        // Every spawn, whatever triggered it, also fires the model's and the owning player's spawn
        // events.
        UnitSpawner.SpwanUnit(Model.PlayerSlotBelongingTo, Model.EntityConfig.SpawnUnitId, spawnUnitPosition.position);
        Model.FireOnSpawnUnit();
        PlayerBelongingTo.FireOnUnitSpawnedByEntity();
    }

    private int GetSpawnUnitLevel()
    {
        return Model.EntityConfig.SpawnLevel;
    }

	protected override void HandleEntityDeployed()
	{
        if (SpawnOnDeploy)
		{
            SpawnUnit();
		}
	}

	protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnStatModSystemTick -= HandleStatModTicked;
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnStatModSystemTick -= HandleStatModTicked;
        // Both teardown paths unsubscribe from the tick, but only behaviour destruction also
        // destroys the spawner.
        UnitSpawner.Destroy();
    }
}
