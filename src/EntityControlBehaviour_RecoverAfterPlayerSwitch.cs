/*
 * Heals a unit back up over ten seconds after a player switch. Setup flags the model as needing
 * recovery and listens for action-state changes. Entering RecoveringAfterSwitch starts a
 * stopwatch, each update sets health in proportion to the elapsed time, and when time is up the
 * unit is revived.
 */
using UnityEngine;
using Warzone.System;

public class EntityControlBehaviour_RecoverAfterPlayerSwitch : EntityBehaviourBase<EntityController>
{
    private const float RECOVER_TIME = 10f;

    public override string BehaviourId
    {
        get
        {
            return "RecoverAfterPlayerSwitch";
        }
    }
    
    private float? _healthPerSecondRegenerated;
    private float HealthPerSecondRegenerated
    {
        get
        {
            if (_healthPerSecondRegenerated == null)
            {
                // Computed once from MaxHealth on first read, so later changes to MaxHealth are
                // not picked up. Example: MaxHealth 200 gives 20 per second.
                _healthPerSecondRegenerated = (Model.MaxHealth / RECOVER_TIME);
            }
            return _healthPerSecondRegenerated.Value;
        }
    }

    private bool Recovering;
    private Stopwatch RecoverWatch;

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.GenericData.SetBool("NeedsToRecoverAfterSwitch", true);
        RecoverWatch = new Stopwatch();
        Model.OnCurrentActionStateChanged += HandleCurrentStateChanged;
    }

    private void HandleCurrentStateChanged(EntityActionState newState)
    {
        if (newState == EntityActionState.RecoveringAfterSwitch)
        {
            StartRecovering();
        }
        else if (Recovering)
        {
            // Moving to another state during recovery only logs an error; the stopwatch keeps
            // running.
            Debug.LogError(BehaviourId + ": Changing unit state while still recovering after player switch!");
        }
    }

    private void StartRecovering()
    {
        Recovering = true;
        RecoverWatch.Start(RECOVER_TIME);
        RecoverWatch.OnTimeIsUp += HandleFullyRecovered;
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        if (RecoverWatch.IsRunning)
        {
            RecoverWatch.UpdateTime();
            // Health is set from elapsed time, not added to current health. Example: 2.5 s in at
            // 20 per second gives 50.
            float healthHealed = RecoverWatch.TimePassedSinceStart * HealthPerSecondRegenerated;
            Model.SetHealth(healthHealed, false);
        }
    }

    private void HandleFullyRecovered()
    {
        // Removes the handler so the next StartRecovering adds it just once.
        RecoverWatch.OnTimeIsUp -= HandleFullyRecovered;
        Recovering = false;
        RecoverWatch.Stop();
        Model.Revive();
    }
}
