/*
 * Gives every drop-pod animator the owning player's number as its "player" integer. Hides the
 * range indicator when the model fires the "AllDropPodsDropped" generic event.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityViewBehaviour_DropPodView : EntityBehaviourBase<EntityView>
{
    public List<Animator> DropPodMainAnimtors;

    public GameObject RangeIndicator;

    public override string BehaviourId
    {
        get { return "DropPodView"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        foreach(var anim in DropPodMainAnimtors)
        {
            anim.SetInteger("player", Player.GetPlayerIntForSlot(Model.PlayerSlotBelongingTo));
        }
        Model.OnGenericEvent += HandleGenericEventFired;
    }

    /// <summary>
    /// Other event ids are ignored, and the event's value is not read.
    /// </summary>
    private void HandleGenericEventFired(string eventId, object ignoredValue)
    {
        if(eventId == "AllDropPodsDropped")
        {
            RangeIndicator.SetActive(false);
        }
    }
}
