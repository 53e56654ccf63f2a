/*
 * Waits for the in-game camera's zoom-in animation to finish, then asks IngameUI to create a
 * conquer bar for this entity. If no camera controller exists at Setup, no bar is requested.
 */
using UnityEngine;

public class EntityViewBehaviour_ConquerBarView : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId
    {
        get { return "ConquerBarView"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        if (InGameCameraController.Instance != null)
        {
            InGameCameraController.Instance.OnZoomInAnimationFinished += HandleZoomInFinished;
        }

    }

    /// <summary>
    /// Unsubscribing before creating the bar means a later zoom-in cannot request a second bar.
    /// </summary>
    private void HandleZoomInFinished()
    {
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;
        CreateConquerBarForEntity();
    }

    private void CreateConquerBarForEntity()
    {
        if(IngameUI.Instance != null)
        {
            IngameUI.Instance.CreateConquerBarForEntity(Model.OwnEntity);
        }
    }

    /// <summary>
    /// Removes the subscription in case the zoom-in never finished before teardown.
    /// </summary>
    protected override void OnDestroyBehaviour()
    {
        if (InGameCameraController.Instance != null)
        {
            InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;
        }
        
    }
}
