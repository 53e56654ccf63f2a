/*
 * Fires a spell's projectiles in one of four start modes: from a silo on the owner's main base,
 * from relative transforms by index, at up to three of the highest-health enemies in attack range,
 * or from random start and target transforms. Nothing fires until the entity is dropped.
 * HandleEntityDropped picks the targets or starts a repeating lifetime stopwatch, then
 * StartShooting runs one delayed coroutine per projectile. Each shot creates a projectile,
 * configures it and subscribes to it. In OnlyOnce mode every hit or destroy is counted, and the
 * entity kills itself a short wait after the last one; in lifetime mode it is removed when the
 * lifetime ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Warzone.DefinitionStructs.Enums;
using Warzone.System;

public class EntityControlBehaviour_ShootProjectile : EntityBehaviourBase<EntityController>
{
    public StartingPositionType StartingPositionType;
    public DamamgeDistributionType DistributionType;
    public EffectLength EffectLength;
    public GameObject ProjectilePrefab;
    public GameObject DamageAreaIndicator;
    /// <summary>
    /// Seconds after the drop before DamageAreaIndicator is hidden; 0 or less keeps it shown.
    /// </summary>
    public float DestroyIndicatorWaitTime;
    public GameObject AfterCastDamageIndicator;
    public List<Transform> RelativeStartingTransforms;
    public List<Transform> RelativeTargetPositions;
    /// <summary>
    /// Delay for each projectile index; it needs at least as many entries as a volley fires.
    /// </summary>
    public List<float> SpawnDelays;
    public float WaitAfterLastMissileBeforeDestroy;
    public List<Entity> StrongestEntititesInArea;

    private List<GameObject> Projectiles;
    /// <summary>
    /// Hits and destroys counted so far, used only in OnlyOnce mode.
    /// </summary>
    private int ProjectilesDestroyedAmount;
    private Stopwatch LifeTimeWatch;
    private Stopwatch DestroyIndicatorWatch;
    bool IsDropped;
    /// <summary>
    /// One projectile per relative target transform. Lists indexed by projectile, such as
    /// SpawnDelays and, in relative mode, RelativeStartingTransforms, must be at least this long.
    /// </summary>
    private int ProjectileTotalAmount
    {
        get
        {
            return RelativeTargetPositions.Count;
        }
    }

    public override string BehaviourId
    {
        get { return "ShootProjectile"; }
    }

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);
        ProjectilesDestroyedAmount = 0;
        Projectiles = new List<GameObject>();
        LifeTimeWatch = new Stopwatch();
        DestroyIndicatorWatch = new Stopwatch();
        SetupIndicators();
    }

    private void SetupIndicators()
    {
        float aoeSize = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
        // A blast radius of zero falls back to the attack range for sizing the indicators.
        if (aoeSize == 0)
        {
            aoeSize = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        }
        DamageAreaIndicator.transform.localScale = new Vector3(aoeSize, aoeSize, aoeSize);
        if (AfterCastDamageIndicator != null)
        {
            // The after-cast indicator stays hidden until SwitchDamageAreadIndicator shows it at
            // the drop.
            AfterCastDamageIndicator.gameObject.SetActive(false);
            AfterCastDamageIndicator.transform.localScale = new Vector3(aoeSize, aoeSize, aoeSize);
        }
    }

    private void HandleLifeTimeOver()
    {
        LifeTimeWatch.OnIntervalReached -= HandleAttackIntervalReached;
        LifeTimeWatch.OnTimeIsUp -= HandleLifeTimeOver;

        // Lifetime mode ends through Remove rather than the Kill used at the end of OnlyOnce mode.
        Model.Remove();
    }

    private void FindStrongestEnemyEntities()
    {
        Vector3 ownPos = Model.OwnEntity.transform.position;
        float attackRange = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        List<Entity> enemiesInArea = PhysicsCastHelper.GetEnemyEntitiesForPlayerInCircularArea(ownPos, attackRange, Model.PlayerSlotBelongingTo);
        // sort by strongest entity - from highest to lowest health
        enemiesInArea.Sort((x, y) =>
        {
            // Puts higher health first. Example: x at 50 and y at 80 gives 30, which returns 1 and
            // places x after y.
            TrueSync.FP input = y.Model.CurrentHealth - x.Model.CurrentHealth;
            if (input < 0) return -1;
            if (input > 0) return 1;
            return 0;
        });

        // Takes at most three targets, fewer when fewer enemies are in range.
        int targetAmount = 3;
        if (enemiesInArea.Count < 3)
        {
            targetAmount = enemiesInArea.Count;
        }

        StrongestEntititesInArea = new List<Entity>();
        for (int i = 0; i < targetAmount; i++)
        {
            StrongestEntititesInArea.Add(enemiesInArea[i]);
        }
    }

    private Vector3 GetPlayerBaseStartingPos(StartingPositionType startPosType)
    {
        if (startPosType != StartingPositionType.RightSiloSpawnPos && startPosType != StartingPositionType.LeftSiloSpawnPos)
        {
            Debug.LogError("Cannot get silo pos for StartingPositionType: " + startPosType);
            return Vector3.zero;
        }

        Player player = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        // The enum value's name is the GenericData key, so these enum names must match the main
        // base's field names.
        GameObject siloPos = player.MainBase.Model.GenericData.GetFieldValue<GameObject>(startPosType.ToString());
        return siloPos.transform.position;
    }

    protected override void HandleEntityDropped()
    {
        // setup StrongestTargetsPos case
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            // Targets are fixed once, at the drop. This branch excludes the lifetime branch, so
            // strongest-target mode fires a single volley.
            FindStrongestEnemyEntities();

            // no valid target, destroy self
            if(StrongestEntititesInArea.Count == 0)
            {
                Model.Remove();
            }
        }
        else if (EffectLength == EffectLength.LifeTimeLength)
        {
            LifeTimeWatch.StartWithIntervals(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
            LifeTimeWatch.OnIntervalReached += HandleAttackIntervalReached;
            LifeTimeWatch.OnTimeIsUp += HandleLifeTimeOver;
        }

        if (DestroyIndicatorWaitTime > 0)
        {
            DestroyIndicatorWatch.Start(DestroyIndicatorWaitTime);
            DestroyIndicatorWatch.OnTimeIsUp += DestroyIndicator;
        }

        // The first volley fires on the drop in every mode; lifetime mode adds another at each
        // interval.
        StartShooting();
        SwitchDamageAreadIndicator();
        // Set last, because UpdateBehaviour advances the stopwatches only once this is true.
        IsDropped = true;
    }

    private void DestroyIndicator()
    {
        DestroyIndicatorWatch.OnTimeIsUp -= DestroyIndicator;
        DamageAreaIndicator.SetActive(false);
    }

    private void SwitchDamageAreadIndicator()
    {
        if (AfterCastDamageIndicator != null)
        {
            DamageAreaIndicator.SetActive(false);
            AfterCastDamageIndicator.SetActive(true);
        }
    }

    private void HandleAttackIntervalReached()
    {
        StartShooting();
    }

    /// <summary>
    /// The strongest-target mode fires one projectile for each target found on drop.
    /// </summary>
    private void StartShooting()
    {
        int iterations = 0;
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            iterations = StrongestEntititesInArea.Count;
        }
        else
        {
            iterations = ProjectileTotalAmount;
        }

        for (int i = 0; i < iterations; i++)
        {
            // Each index waits SpawnDelays[index] in its own coroutine, so every delay counts from
            // the volley start and the delays do not add up.
            StartCoroutine(Co_ShootProjectileWithDelay(i));
        }
    }

    private IEnumerator Co_ShootProjectileWithDelay(int index)
    {
        yield return new WaitForSeconds(SpawnDelays[index]);
        ShootProjectile(index);
    }

    private void ShootProjectile(int index)
    {
        Vector2 targetPos = Vector2.zero;
        Vector3 startingPos = Vector3.zero;
        Quaternion startingRot = Quaternion.identity;
        GameObject newProjectile = null;

        switch (StartingPositionType)
        {
            case StartingPositionType.LeftSiloSpawnPos:
            case StartingPositionType.RightSiloSpawnPos:
                startingPos = GetPlayerBaseStartingPos(StartingPositionType);
                targetPos = RelativeTargetPositions[index].position.ToVector2();
                break;
            case StartingPositionType.RelativePosition:
                Transform startingTrans = RelativeStartingTransforms[index];
                startingPos = startingTrans.position;
                startingRot = startingTrans.rotation;
                targetPos = RelativeTargetPositions[index].position.ToVector2();
                break;
            case StartingPositionType.StrongestTargetsPos:
                // A target can be gone by the time its delayed shot fires. Then nothing is
                // created, and Projectiles ends up shorter than the target list.
                if (StrongestEntititesInArea.Count <= index || StrongestEntititesInArea[index] == null)
                {
                    return;
                }
                // This mode leaves startingPos at zero; CreateProjectile spawns the projectile at
                // the target instead.
                targetPos = StrongestEntititesInArea[index].transform.position;
                break;
            case StartingPositionType.RandomPosition:
                // Start and target are drawn independently, so the same transforms can repeat
                // across shots.
                Transform randomStartingTrans = GetRandomTransFromList(RelativeStartingTransforms);
                startingPos = randomStartingTrans.position;
                startingRot = randomStartingTrans.rotation;

                Transform randTargetTrans = GetRandomTransFromList(RelativeTargetPositions);
                targetPos = randTargetTrans.position.ToVector2();
                break;
        }

        //Reverse the side
        if (Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            // rotate
            Quaternion reverseRot = new Quaternion();
            reverseRot.SetFromToRotation(new Vector3(0, 0, 0), new Vector3(0, 0, 180));
            startingRot *= reverseRot;
        }

        newProjectile = CreateProjectile(startingPos, targetPos, startingRot);

        SetupProjectile(newProjectile, targetPos, index);

        Projectiles.Add(newProjectile);
    }

    private Transform GetRandomTransFromList(List<Transform> possibleTransforms)
    {
        // The int overload leaves out the upper bound, giving 0 to Count-1, so the list must not
        // be empty.
        int randomIndex = UnityEngine.Random.Range(0, possibleTransforms.Count);
        return possibleTransforms[randomIndex];
    }

    private void SetupProjectile(GameObject projectile, Vector2 targetPos, int index)
    {
        // A copy of the config's struct, so zeroing for OnlyFirst changes only this projectile.
        WeaponEffectDefinition weaponEffect = Model.EntityConfig.SpellConfig.WeaponEffectDefinition;
        // check if effectValue needs to be changed
        if (DistributionType == DamamgeDistributionType.OnlyFirst)
        {
            // Example: with three projectiles under OnlyFirst, index 0 keeps the full effect and
            // base-building values, and indices 1 and 2 carry zero.
            if (index != 0)
            {
                weaponEffect.EffectValue = 0;
                weaponEffect.BaseBuildingEffectValue = 0;
            }
        }
        else if (DistributionType == DamamgeDistributionType.SpreadByLifeTime)
        {
            weaponEffect.SetSpreadEffectValues(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
        }

        // setup projectile
        ProjectileBase projBase = projectile.GetComponent<ProjectileBase>();
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            // This mode needs the prefab's ProjectileBase to be a DelayedDirektStrike, which is
            // given the target entity rather than a point.
            DelayedDirektStrike dds = projBase as DelayedDirektStrike;
            dds.Initialize(Model.OwnEntity, StrongestEntititesInArea[index], Model.PlayerSlotBelongingTo, weaponEffect);
        }
        else
        {
            PlayerSlot enemySlot = Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo);
            projBase.Initialize(Model.OwnEntity, targetPos, Model.PlayerSlotBelongingTo, enemySlot, weaponEffect);
        }

        // Both handlers unsubscribe from both events, so each projectile is counted once,
        // whichever event fires first.
        projBase.OnHitTarget += HandleTargetHit;
        projBase.OnDestroyProjectile += HandleProjectileDestroyed;
    }

    private void HandleProjectileDestroyed(ProjectileBase hittingProjectile, GameObject go, EntityTypes entityType)
    {
        hittingProjectile.OnHitTarget -= HandleTargetHit;
        hittingProjectile.OnDestroyProjectile -= HandleProjectileDestroyed;
        TestIfAllProjectilesDestroyedAndDestroySelf();
    }

    private void HandleTargetHit(ProjectileBase hittingProjectile)
    {
        hittingProjectile.OnHitTarget -= HandleTargetHit;
        hittingProjectile.OnDestroyProjectile -= HandleProjectileDestroyed;
        TestIfAllProjectilesDestroyedAndDestroySelf();
    }

    private void TestIfAllProjectilesDestroyedAndDestroySelf()
    {
        if (EffectLength == EffectLength.OnlyOnce)
        {
            ProjectilesDestroyedAmount++;
            if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
            {
                // Compares against the projectiles actually created, since skipped
                // strongest-target shots never add to Projectiles.
                if (ProjectilesDestroyedAmount == Projectiles.Count)
                {
                    StartCoroutine(Co_WaitBeforeDestroy());
                }
            }
            else
            {
                // Example: with 4 relative targets, the 4th counted event starts the wait and then
                // the Kill.
                if (ProjectilesDestroyedAmount == ProjectileTotalAmount)
                {
                    StartCoroutine(Co_WaitBeforeDestroy());
                }
            }
        }
    }

    private GameObject CreateProjectile(Vector3 startingPos, Vector2 targetPos, Quaternion startingRot)
    {
        GameObject newProjectile = null;
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            newProjectile = GameObject.Instantiate(ProjectilePrefab, targetPos, startingRot);
        }
        else
        {
            newProjectile = GameObject.Instantiate(ProjectilePrefab, startingPos, startingRot);
        }

        return newProjectile;
    }

    private IEnumerator Co_WaitBeforeDestroy()
    {
        yield return new WaitForSeconds(WaitAfterLastMissileBeforeDestroy);

        Model.Kill();
    }

    protected override void UpdateBehaviour()
    {
        if (!IsEnabled)
        {
            return;
        }

        // Nothing advances while the player is still holding the spell.
        if (Model.CurrentActionState == EntityActionState.HeldByPlayer)
        {
            return;
        }

        if (!IsDropped)
        {
            return;
        }

        if (EffectLength == EffectLength.LifeTimeLength)
        {
            LifeTimeWatch.UpdateTime();
        }

        if (DestroyIndicatorWatch.IsRunning)
        {
            DestroyIndicatorWatch.UpdateTime();
        }
    }
}
