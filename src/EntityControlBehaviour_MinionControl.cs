/*
 * Runs a hangar of minions on top of the unit spawner inherited from
 * EntityControlBehaviour_SpawnUnits. ProduceUnit raises the owned and in-hangar counts up to the
 * configured maximum. HandleExitMinion turns hangar stock into spawn requests.
 * HandleLevelCreatedEntity puts each created minion on a free swarm slot and moves it from the
 * hangar count into MinionsInPlay, and HandleMinionDestroyed reverses that. Attack start and stop
 * events move the hangar between Closed, Open and WaitingForDrones, and the hangar closes only
 * once no minions are left in play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone.DefinitionStructs.Enums;

public class EntityControlBehaviour_MinionControl : EntityControlBehaviour_SpawnUnits
{
	private const string LOG_TAG = "MinionControl";

    public List<Entity> MinionsInPlay;
    public List<SwarmPosition> SwarmPositions;
    /// <summary>
    /// Spawns asked for through SpawnMinion whose entity has not been created yet. It goes up there
    /// and down in HandleLevelCreatedEntity, so after both have run the net change is zero
    /// whichever runs first.
    /// </summary>
    private int SpawningUnits;
    private HangarState HangarState;
    public GameObject SwarmAnimationObject;
    public FollowObject SwarmAnimationFollowObject;
    private Animator _swarmAnimator;

    public override string BehaviourId
    {
        get { return LOG_TAG; }
    }

    /// <summary>
    /// Looks up the Animator on SwarmAnimationObject on first read and caches it for later reads.
    /// </summary>
    public Animator SwarmAnimator
    {
        get
        {
            if (_swarmAnimator == null)
            {
                _swarmAnimator = SwarmAnimationObject.GetComponent<Animator>();
            }
            return _swarmAnimator;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnMinionExit += HandleExitMinion;
        Model.OnStartAttacking += HandleStartAttacking;
        Model.OnStopAttacking += HandleStopAttacking;
        Model.PrimaryWeaponAttackHandler.OnTargetChanged += UpdateAnimationFollowPos;
        HangarState = HangarState.Closed;

        // Setup puts one minion in the hangar right away, as long as MaxMinions leaves room.
        ProduceUnit();
    }

    private void HandleStartAttacking(Entity self)
    {
        // The open event fires only on a change from Closed. Coming from WaitingForDrones the
        // hangar is already open, so it just goes back to Open.
        if (HangarState == HangarState.Closed)
        {
            Model.FireOnOpenHangar();
        }
        HangarState = HangarState.Open;
        UpdateAnimationFollowPos(self);
    }

    private void HandleStopAttacking(Entity self)
    {
        // While minions are still out, the hangar stays open until HandleMinionDestroyed sees the
        // last one leave.
        if (MinionsInPlay.Count > 0)
        {
            HangarState = HangarState.WaitingForDrones;
        }
        else
        {
            HangarState = HangarState.Closed;
            Model.FireOnCloseHangar();
        }
        UpdateAnimationFollowPos(self);
    }

    private void UpdateAnimationFollowPos(Entity self)
    {
        Entity target = Model.PrimaryWeaponAttackHandler.CurrentAttackTarget;
        if (target == null)
        {
            // With no target, the swarm animation follows this entity; in both cases it keeps the
            // body's z.
            SwarmAnimationFollowObject.SetupForNewTarget(Model.OwnEntity.gameObject, Model.Body.transform.position.z);
        }
        else
        {
            SwarmAnimationFollowObject.SetupForNewTarget(target.gameObject, Model.Body.transform.position.z);
        }
    }

    private void HandleExitMinion()
    {
        // Compares stock against spawns already asked for, so exits never request more minions
        // than the hangar holds. For example, 2 in the hangar with 1 spawning requests one more,
        // while 1 with 1 requests none.
        if (Model.MinionsInHangar > SpawningUnits)
        {
            SpawnMinion();
        }
    }

    public void SpawnMinion()
    {
        SpawnUnit();
        SpawningUnits += 1;
    }

    protected override void HandleStatModTicked(string statName, float statValue)
    {
        base.HandleStatModTicked(statName, statValue);

        if (statName == "ProduceUnit")
        {
            ProduceUnit();
        }
    }

    private void ProduceUnit()
    {
        // Example: with MaxMinions 3 and 3 controlled, a tick does nothing until a minion is lost.
        if (Model.ControlledMinionsAmount < Model.EntityConfig.MaxMinions)
        {
            Model.ControlledMinionsAmount++;
            Model.MinionsInHangar++;
        }
    }

    protected override void HandleLevelCreatedEntity(Entity createdEntity)
    {
        //find valid swarm pos
        SwarmPosition freeSwarmPos = GetFreeSwarmPosition();
        // Takes the first free slot in SwarmPositions order; having none free is an error.
        if (freeSwarmPos == null)
        {
            throw new Exception("MinionControl:  No free spawn spots available for new minion!");
        }

        createdEntity.Model.MasterEntity = Model.OwnEntity;
        freeSwarmPos.MinionAtPos = createdEntity;
        createdEntity.Model.MinionSwarmPos = freeSwarmPos;
        createdEntity.Model.OnDestroyed += HandleMinionDestroyed;
        // A minion that goes home heads back to this spawn point.
        createdEntity.Model.MinionReturnTrans = spawnUnitPosition;
        MinionsInPlay.Add(createdEntity);
        createdEntity.transform.position = spawnUnitPosition.transform.position;
        // The hangar count drops only here, once the entity actually exists.
        Model.MinionsInHangar--;
        SpawningUnits -= 1;
    }

    private void HandleMinionDestroyed(Entity minionEntity)
    {
        minionEntity.Model.OnDestroyed -= HandleMinionDestroyed;
        MinionsInPlay.Remove(minionEntity);
        minionEntity.Model.MinionSwarmPos.MinionAtPos = null;

        //If minion is getting back to hangar not destroyed
        if (minionEntity.Model.MinionGoHome)
        {
            Model.MinionsInHangar += 1;
        }
        else
        {
            Model.ControlledMinionsAmount--;
        }

        if (HangarState == HangarState.WaitingForDrones && MinionsInPlay.Count == 0)
        {
            HangarState = HangarState.Closed;
            Model.FireOnCloseHangar();
        }
    }

    private SwarmPosition GetFreeSwarmPosition()
    {
        return SwarmPositions.Find((x) => x.PositionIsFree);
    }

    private void SetSwarmScale(float newSwarmScale)
    {
        // Example: 1.5 becomes 1.2 and 0.5 becomes 0.8.
        newSwarmScale = Mathf.Clamp(newSwarmScale, 0.8f, 1.2f);

        SwarmAnimationObject.transform.localScale = Vector3.one * newSwarmScale;
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        base.HandleUnitDesroyed(obj);
        // Minions still in play drop this handler, so their later destruction no longer calls back
        // into this behaviour.
        MinionsInPlay.ForEach((x) => x.Model.OnDestroyed -= HandleMinionDestroyed);
        Model.OnStartAttacking -= HandleStartAttacking;
        Model.OnStopAttacking -= HandleStopAttacking;
        Model.OnMinionExit -= HandleExitMinion;
        Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAnimationFollowPos;
    }
}
