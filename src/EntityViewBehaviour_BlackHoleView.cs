/*
 * For ghost entities only, scales the position marker to the spell's attack range and the impact
 * marker to its area-effect radius. It also sets the relay's circle collider to the attack range
 * and hides the impact marker. Non-ghosts keep their prefab settings.
 */
using UnityEngine;

public class EntityViewBehaviour_BlackHoleView : EntityBehaviourBase<EntityView>
{
    public GameObject PositionMarker;

    public GameObject ImpactMarker;

    private float OuterRange;

    private float InnerRange;

    public Triggerable2DColliderRelay ColliderRelay;

    public override string BehaviourId
    {
        get { return "BlackHoleView"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        // For non-ghosts both ranges stay at 0 and no scale or radius is written.
        if(!Model.IsGhost)
        {
            return;
        }

        OuterRange = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        InnerRange = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;

        // Uniform scale equals the range: an attack range of 4 gives (4,4,4), so marker size grows
        // linearly with range.
        PositionMarker.transform.localScale = new Vector3(OuterRange, OuterRange, OuterRange);
        ImpactMarker.transform.localScale = new Vector3(InnerRange, InnerRange, InnerRange);

        var collider = ColliderRelay.Collider as CircleCollider2D;
        collider.radius = OuterRange;

        ImpactMarker.SetActive(false);
    }
}
