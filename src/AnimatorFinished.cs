using System;
using UnityEngine;

/// <summary>
/// Placed on the last state of an animator controller; raises OnStateEntered when the animator
/// enters that state, which tells its owner the animation has finished.
/// </summary>
public class AnimatorFinished : StateMachineBehaviour
{
    public event Action OnStateEntered = () => { };

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnStateEntered();
    }
}
