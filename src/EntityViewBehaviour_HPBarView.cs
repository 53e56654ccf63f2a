/*
 * Creates the entity's health bar through IngameUI, either on drop (ShowType OnDeploy) or on the
 * first damage (ShowType OnDamage). It also recolours the bar when the entity switches player
 * side. The behaviour must be enabled at the moment of creation.
 */
using UnityEngine;

public class EntityViewBehaviour_HPBarView : EntityBehaviourBase<EntityView>
{
    public HPBarShowType ShowType;

    public HPBarDestroyType DestroyType;

    public bool ShowHPText;

    /// <summary>
    /// Set only after IngameUI accepted the request, so a later call can still create the bar if
    /// the UI was missing.
    /// </summary>
    private bool HPBarCreated;

    public override string BehaviourId
    {
        get { return "HPBar"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        Model.OnEntityDamaged += HandleEntityWasDamaged;
        Model.OnSwitchPlayerSide += HandleSwitchPlayerSide;
    }

    private void HandleSwitchPlayerSide()
    {
        IngameUI.Instance.UpdateHPBarColorForEntity(Model.OwnEntity);
    }

    /// <summary>
    /// Detaches on the first damage event whatever ShowType is, so only the first hit can create
    /// the bar. Self-damage counts too.
    /// </summary>
    private void HandleEntityWasDamaged(Entity ignoredEntity, float ignoredDmgAmount, bool isSelfDamage)
    {
        Model.OnEntityDamaged -= HandleEntityWasDamaged;
        if (ShowType == HPBarShowType.OnDamage)
        {
            CreateHealthBarForEntity();
        }
    }

    protected override void HandleEntityDropped()
    {
        if (!IsEnabled)
        {
            return;
        }
        if (ShowType == HPBarShowType.OnDeploy)
        {
            CreateHealthBarForEntity();
        }
    }

    /// <summary>
    /// Also detaches the damage handler on the drop path, so later hits never try again. A disabled
    /// behaviour returns without setting HPBarCreated.
    /// </summary>
    private void CreateHealthBarForEntity()
    {
        Model.OnEntityDamaged -= HandleEntityWasDamaged;
        if (!IsEnabled)
        {
            return;
        }

        if (IngameUI.Instance != null && !HPBarCreated)
        {
            IngameUI.Instance.CreateHealthBarForEntity(Model.OwnEntity, DestroyType, true, ShowHPText);
            HPBarCreated = true;
        }
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnEntityDamaged -= HandleEntityWasDamaged;
    }

    /// <summary>
    /// Removes both subscriptions made in Setup.
    /// </summary>
    protected override void OnDestroyBehaviour()
    {
        Model.OnEntityDamaged -= HandleEntityWasDamaged;
        Model.OnSwitchPlayerSide -= HandleSwitchPlayerSide;
    }
}
