using UnityEngine;

public class NukeAnimatorEventHandler : MonoBehaviour
{

    public EntityControlBehaviour_NukeHandler NukeHandler;


    /// <summary>
    /// called from nuke start animation
    /// </summary>
    public void DealNukeDamage()
    {
        // Invoked by an animation event, so this method name must match the event in the clip.
        NukeHandler.DealDamage();
    }

}
