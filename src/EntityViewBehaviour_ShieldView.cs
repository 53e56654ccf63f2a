/*
 * While the entity is a ghost, hides the shield mesh and shows only the range indicator. On drop,
 * it shows the mesh, hides the indicator, and gives the first animator the owning player's number
 * as its "player" integer.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityViewBehaviour_ShieldView : EntityBehaviourBase<EntityView>
{
    public List<Animator> Animators;

    /// <summary>
    /// Treats the first list entry as the main animator, so Animators needs at least one element by
    /// drop time.
    /// </summary>
    private Animator ShieldMainAnimator
    {
        get { return Animators[0]; }
    }

    public GameObject MeshRoot;

    public GameObject RangeIndicator;

    public override string BehaviourId
    {
        get { return "ShieldView"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        bool showMesh = !Model.IsGhost;
        MeshRoot.gameObject.SetActive(showMesh);
        RangeIndicator.gameObject.SetActive(true);
    }

    protected override void HandleEntityDropped()
    {
        MeshRoot.gameObject.SetActive(true);
        RangeIndicator.gameObject.SetActive(false);
        ShieldMainAnimator.SetInteger("player", Player.GetPlayerIntForSlot(Model.PlayerSlotBelongingTo));
        
    }
}
