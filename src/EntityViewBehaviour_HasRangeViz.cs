/*
 * At setup, scales the range indicator to the primary weapon's attack range and the min-range
 * indicator to its minimum range, then shows both. On drop, it hides them and disables the
 * behaviour. Missing weapon configs or a missing primary weapon log an error and leave the
 * indicators untouched. A null indicator is skipped.
 */
using UnityEngine;
using TrueSync;

public class EntityViewBehaviour_HasRangeViz : EntityBehaviourBase<EntityView>
{
    private const string LOG_TAG = "EntityViewBehaviour_HasRangeViz";

    public override string BehaviourId
    {
        get { return "RangeIndicator"; }
    }

    public GameObject RangeIndicator;

    public GameObject MinRangeIndicator;

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        ShowRangeIndicator();
    }

    private void ShowRangeIndicator()
    {
        if (Model.EntityConfig.WeaponConfigs == null)
        {
            Debug.LogError("EntityViewBehaviour_HasRangeViz: Model for " + Model.OwnEntity.name + " has no AttackHandlers!");
            return;
        }
        if (!Model.EntityConfig.WeaponConfigs.ContainsKey(WeaponType.Primary))
        {
            Debug.LogError("EntityViewBehaviour_HasRangeViz: Model has no primary-weapon AttackHandler");
            return;
        }
        
        // AttackRange is a TrueSync fixed-point value and is converted with AsFloat, while
        // MinAttackRange is already a float. Example: a range of 3.5 gives a scale of
        // (3.5,3.5,3.5).
        FP attackRange = Model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackRange;
		float minAttackRange = Model.EntityConfig.WeaponConfigs[WeaponType.Primary].MinAttackRange;

        if (RangeIndicator != null)
        {
            RangeIndicator.transform.localScale = new Vector3(attackRange.AsFloat(), attackRange.AsFloat(), attackRange.AsFloat());
        }
        
        if(MinRangeIndicator != null)
        {
            MinRangeIndicator.transform.localScale = new Vector3(minAttackRange, minAttackRange, minAttackRange);
        }

        SetRangeIndicatorVisibility(true);
    }

    /// <summary>
    /// The range indicator is toggled with SetActive. The min-range indicator instead toggles its
    /// first Renderer found by GetComponentInChildren, so its GameObject stays active.
    /// </summary>
    private void SetRangeIndicatorVisibility(bool newVisState)
    {
        if (RangeIndicator != null)
        {
            RangeIndicator.SetActive(newVisState);
        }
        if (MinRangeIndicator != null)
        {
            MinRangeIndicator.GetComponentInChildren<Renderer>().enabled = newVisState;
        }
    }

    /// <summary>
    /// Hidden before the behaviour disables itself, so the indicators are not left showing after
    /// drop.
    /// </summary>
    protected override void HandleEntityDropped()
    {
        SetRangeIndicatorVisibility(false);
        SetEnabled(false);
    }

    protected override void OnDestroyBehaviour()
    {
        
    }

    protected override void HandleEntityDeployed()
    {
        
    }
}
