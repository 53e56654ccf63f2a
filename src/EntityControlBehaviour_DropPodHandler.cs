/*
 * Releases a set of drop pod objects at random delays after the entity is dropped, and removes the
 * entity once the spawned troopers have finished deploying. Setup gives each pod a delay between 0
 * and MaxDelay and copies the pods into pending lists. Each update activates pods whose delay has
 * passed and drops them from those lists. SpawnTrooper creates a trooper at a pod's position
 * through the UnitSpawner, whose callback marks the trooper for the alternative spawn and counts
 * its deploy completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrueSync;
using Warzone.System;

public class EntityControlBehaviour_DropPodHandler : EntityBehaviourBase<EntityController>
{
    public float WaitTimeAfterLastDrop = 6f;
    public List<GameObject> DropPodGos;
    public float MaxDelay;

    /// <summary>
    /// Launch times and pods stay index-aligned: entry i of each list belongs to the same pod.
    /// </summary>
    private List<GameObject> DropPodGOs_internal;
    private List<float> DropPodsLaunchTimes;
    private Stopwatch LaunchTimer;

    private UnitSpawner UnitSpawner;
    private int UnitsSpawned;

    public override string BehaviourId
    {
        get
        {
            return "DropPodHandler";
        }
    }

    /// <summary>
    /// Checked before UnitsSpawned is incremented, so with three pods the third completed deploy
    /// sees 2 == 3 - 1 and triggers. The count tracks deploy completions, not spawns.
    /// </summary>
    private bool AllUnitsSpawned
    {
        get
        {
            return this.UnitsSpawned == this.DropPodGos.Count -1;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        DropPodsLaunchTimes = new List<float>();

        //create copy of go collection
        DropPodGOs_internal = new List<GameObject>();

        foreach (GameObject dropPodGo in this.DropPodGos)
        {
            this.DropPodsLaunchTimes.Add(Random.Range(0f, this.MaxDelay));
            this.DropPodGOs_internal.Add(dropPodGo);
        }

        this.UnitSpawner = new UnitSpawner();
        this.UnitSpawner.Setup(this.Model.OwnEntity, () => { return this.Model.EntityConfig.SpawnLevel; }, this.HandleLevelCreatedEntity);
    }

    private void HandleLevelCreatedEntity(Entity createdEntity)
    {
        createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseAlternativeSpawn, true);
        createdEntity.Model.FireOnSpecificDropCall();
        // Each created entity reports back when its deploy finishes, which drives the count in
        // HandleUnitDeployFinished.
        createdEntity.Model.OnDeployFinished += this.HandleUnitDeployFinished;
    }

    private void HandleUnitDeployFinished()
    { 
        if(this.AllUnitsSpawned)
        {
            this.Model.FireGenericEvent("AllDropPodsDropped", null);

            this.StartCoroutine(this.Co_WaitBeforeKill()); 
        }

        this.UnitsSpawned++;
    }

    private IEnumerator Co_WaitBeforeKill()
    {
        yield return new WaitForSeconds(this.WaitTimeAfterLastDrop);
        this.Model.Kill();
    }

    protected override void UpdateBehaviour()
    {
        if (this.LaunchTimer == null)
        {
            return;
        }
        
        this.LaunchTimer.UpdateTime();

        List<float> newLaunchTimeList = new List<float>();
        List<GameObject> newDropPodInternal = new List<GameObject>();

        this.DropPodsLaunchTimes.ForEach((float x) => { newLaunchTimeList.Add(x); });
        this.DropPodGOs_internal.ForEach((GameObject x) => { newDropPodInternal.Add(x); });

        // The loop reads the old lists unchanged and removes launched entries only from the
        // copies, so its indices stay valid; the copies then replace the pending lists.
        for (int launchListIndex = 0; launchListIndex < this.DropPodsLaunchTimes.Count; launchListIndex++)
        {
            if(this.DropPodsLaunchTimes[launchListIndex] <= this.LaunchTimer.TimePassedSinceStart)
            {
                newLaunchTimeList.Remove(this.DropPodsLaunchTimes[launchListIndex]);
                this.DropPodGOs_internal[launchListIndex].gameObject.SetActive(true);
                newDropPodInternal.Remove(this.DropPodGOs_internal[launchListIndex]);
            }
        }

        this.DropPodsLaunchTimes = newLaunchTimeList;
        this.DropPodGOs_internal = newDropPodInternal;
    }

    protected override void HandleEntityDropped()
    {
        // The timer runs only for MaxDelay, the largest possible launch delay, and HandleTimeOver
        // stops it when that time is up.
        this.LaunchTimer = new Stopwatch();
        this.LaunchTimer.Start(this.MaxDelay);
        this.LaunchTimer.OnTimeIsUp += this.HandleTimeOver;
    }

    private void HandleTimeOver()
    {
        this.LaunchTimer.Stop();
    }

    public void SpawnTrooper(int dropPodIndex)
    {
        PlayerSlot slotToSpawnFor = this.Model.PlayerSlotBelongingTo;
        Vector3 pos = this.DropPodGos[dropPodIndex].transform.position;
        string entityId = this.Model.EntityConfig.SpawnUnitId;

        this.UnitSpawner.SpwanUnit(slotToSpawnFor, entityId, pos);
    }

    protected override void OnDestroyBehaviour()
    {
        this.UnitSpawner.Destroy();
    }
}
