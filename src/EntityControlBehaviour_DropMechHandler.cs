/*
 * Replaces a dropped mech entity with a spawned unit. On drop it hides the mech visuals and the
 * shadow, waits one frame, then asks its UnitSpawner for SpawnUnitId at the owner's position and
 * for the owner's slot. When the spawner reports the created entity, this entity kills itself. The
 * spawner is destroyed together with the behaviour.
 */
using UnityEngine;
using System.Collections;
using TrueSync;

public class EntityControlBehaviour_DropMechHandler : EntityBehaviourBase<EntityController>
{
    public GameObject MechSKGroup;
    public GameObject Shadow;
    
    private UnitSpawner UnitSpawner;

    public override string BehaviourId
    {
        get
        {
            return "DropMechHandler";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        this.UnitSpawner = new UnitSpawner();
        // The spawn level is passed as a callback that reads the config each time the spawner
        // calls it, rather than as a value fixed at Setup.
        this.UnitSpawner.Setup(this.Model.OwnEntity, () => { return this.Model.EntityConfig.SpawnLevel; }, this.HandleLevelCreatedEntity);
    }

     private void HandleLevelCreatedEntity(Entity createdEntity)
    {
        this.Model.Kill();
    }

    protected override void HandleEntityDropped()
    {
        base.HandleEntityDropped();
        this.MechSKGroup.SetActive(false);
        this.Shadow.SetActive(false);
        this.StartCoroutine(this.Co_WaitForNextFrameBeforeSpawn());
    }

    private IEnumerator Co_WaitForNextFrameBeforeSpawn()
    {
        yield return 0;
       
        PlayerSlot slotToSpawnFor = this.Model.PlayerSlotBelongingTo;
        Vector3 pos = this.Model.OwnEntity.transform.position;
        string entityId = this.Model.EntityConfig.SpawnUnitId;

        this.UnitSpawner.SpwanUnit(slotToSpawnFor, entityId, pos);
    }

    protected override void OnDestroyBehaviour()
    {
        this.UnitSpawner.Destroy();
    }
}
