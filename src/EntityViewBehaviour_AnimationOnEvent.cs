/*
 * Sets the Animator's "Play" bool when the entity is dropped or deployed, whichever
 * AnimationEventTiming selects. The other notification is ignored.
 */
using UnityEngine;

public class EntityViewBehaviour_AnimationOnEvent : EntityBehaviourBase<EntityView>
{

    public enum EventType
    {
        OnDrop,
        OnDeploy
    }

    public Animator AnimatorOfAnimation;

    public EventType AnimationEventTiming;

    public override string BehaviourId
    {
        get { return "AnimationOnEvent"; }
    }

    protected override void HandleEntityDeployed()
    {
        if (AnimationEventTiming == EventType.OnDeploy)
        {
            PlayAnimation();
            return;
        }

    }
    protected override void HandleEntityDropped()
    {
        if (AnimationEventTiming == EventType.OnDrop)
        {
            PlayAnimation();
            return;
        }
    }

    /// <summary>
    /// In this class the bool is only ever set to true. What plays afterwards depends on the
    /// Animator's own transitions.
    /// </summary>
    private void PlayAnimation()
    {
        AnimatorOfAnimation.SetBool("Play", true);
    }

    protected override void OnDestroyBehaviour()
    {
        
    }
}
