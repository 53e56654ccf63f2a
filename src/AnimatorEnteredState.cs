using System;
using UnityEngine;

/// <summary>
/// Raises OnStateEntered when the animator enters the state it sits on. StateId is set in the
/// inspector so that owners can tell several of these apart (e.g. "ZoomInFinished").
/// </summary>
public class AnimatorEnteredState : StateMachineBehaviour
{
    public string StateId;

    public event Action OnStateEntered = () => { };

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnStateEntered();
    }
}
