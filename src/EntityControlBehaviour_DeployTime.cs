/*
 * Delays the entity's deployment by the configured DeployTime. Dropping the entity starts a
 * stopwatch and sets the Deploying state, each update copies the elapsed time into the model's
 * CurrentDeployTime, and the watch's time-up event calls Model.Deploy. Destroying the unit while
 * the watch is running detaches the handler and stops the watch.
 */
using UnityEngine;
using Warzone.System;

public class EntityControlBehaviour_DeployTime : EntityBehaviourBase<EntityController>
{
    private Stopwatch DeployWatch;

    public override string BehaviourId
    {
        get
        {
            return "DeployTime";
        }
    }

    private void StartTimer()
    {
        this.DeployWatch = new Stopwatch();
        this.DeployWatch.Start(this.Model.EntityConfig.DeployTime.AsFloat()); 
        this.DeployWatch.OnTimeIsUp += this.HandleDeployTimeUp;
    }

    private void HandleDeployTimeUp()
    {
        this.Model.Deploy();  
    }
    protected override void UpdateBehaviour()
    {
        // DeployWatch stays null until the entity is dropped, so no deploy time is reported before
        // then.
        if (!this.IsEnabled || this.DeployWatch == null)
        {
            return;
        }

        if (this.DeployWatch.IsRunning)
        {
            this.DeployWatch.UpdateTime();
        }

        this.Model.CurrentDeployTime = (TrueSync.FP)this.DeployWatch.TimePassedSinceStart;
    }

    protected override void HandleEntityDeployed()
    {
    }

    protected override void HandleEntityDropped()
    {
        this.StartTimer();
        this.Model.CurrentActionState = EntityActionState.Deploying;
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        if (DeployWatch == null || !DeployWatch.IsRunning)
        {
            return;
        }

        DeployWatch.OnTimeIsUp -= this.HandleDeployTimeUp;
        DeployWatch.Stop();
    }
}
