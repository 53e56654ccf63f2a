/*
 * Plays the launch sound one second after drop. Plays the impact sound each time the model fires
 * the "NukeImpactDamage" generic event. The Setup subscription is removed in OnDestroyBehaviour
 * after the base teardown runs.
 */
using UnityEngine;
using System.Collections;

public class EntityViewBehaviour_NukeSoundHandler : EntityBehaviourBase<EntityView>
{
    public AudioSource LaunchSound;

    public AudioSource ImpactSound;

    public override string BehaviourId
    {
        get { return "NukeSoundHandler"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnGenericEvent += HandleGenericEvent;
    }

    private void HandleGenericEvent(string eventName, object ignoredValue)
    {
        if (eventName == "NukeImpactDamage")
        {
            ImpactSound.Play();
        }
    }

    protected override void HandleEntityDropped()
    {
        StartCoroutine(Co_DelayBeforePlayingLauncHSound());
    }
    

    /// <summary>
    /// The coroutine runs on this component, so Unity stops it if the component is destroyed or its
    /// GameObject deactivated within that second. WaitForSeconds uses scaled time.
    /// </summary>
    private IEnumerator Co_DelayBeforePlayingLauncHSound()
    {
        yield return new WaitForSeconds(1);
        LaunchSound.Play();
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        Model.OnGenericEvent -= HandleGenericEvent;
    }
}
