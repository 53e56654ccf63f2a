/*
 * For ghost entities only, sets the main animator's "tier" to NukeLevel and scales the indicator
 * to the spell's area-effect radius. Example: radius 2 gives (2,2,2). Non-ghosts keep their prefab
 * state.
 */
using UnityEngine;

public class EntityViewBehaviour_NukeGhostView : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "NukeGhostView"; }
    }

    public Animator MainAnimator;

    public int NukeLevel;

    public GameObject Indicator;

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        if (!Model.IsGhost)
        {
            return;
        }
        MainAnimator.SetInteger("tier", NukeLevel);
        var attackRadius = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
        Indicator.transform.localScale = new Vector3(attackRadius, attackRadius, attackRadius);
    }
}
