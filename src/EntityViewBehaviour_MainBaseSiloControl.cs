/*
 * At setup, opens one silo of the owning player's main base and closes it again TimeSiloOpened
 * seconds later in a coroutine. The silo is driven by a generic event fired on the main base's
 * model, named from Open or Close plus SiloLeft or SiloRight. ControlledSilo None fires nothing.
 */
using UnityEngine;
using System.Collections;

public class EntityViewBehaviour_MainBaseSiloControl : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "MainBaseSiloControl"; }
    }

    public ControlledSilo ControlledSilo;

    private Player ControlledPlayer;

    /// <summary>
    /// Seconds measured by WaitForSeconds, which follows scaled game time.
    /// </summary>
    public float TimeSiloOpened = 0.5f;

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        ControlledPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        OpenSilo();
        StartCoroutine(Co_WaitBeforeClosingSilo());
    }

    private IEnumerator Co_WaitBeforeClosingSilo()
    {
        yield return new WaitForSeconds(TimeSiloOpened);
        CloseSilo();
    }

    private void OpenSilo()
    {
        SetSiloOpenState(true);
    }

    private void CloseSilo()
    {
        SetSiloOpenState(false);
    }

    private void SetSiloOpenState(bool newState)
    {
        // Example: closing the right silo fires "CloseSiloRight". None and unknown values return
        // before anything is fired.
        var eventToFire = newState ? "Open" : "Close";
        switch (ControlledSilo)
        {
            case global::ControlledSilo.Left:
                eventToFire += "SiloLeft";
                break;
            case global::ControlledSilo.Right:
                eventToFire += "SiloRight";
                break;
            case global::ControlledSilo.None:
            default:
                return;
        }
        ControlledPlayer.MainBase.Model.FireGenericEvent(eventToFire, null);
    }
}
