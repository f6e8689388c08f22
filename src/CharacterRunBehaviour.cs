/*
 * When the animator leaves this state, it cross-fades into the next state over 0.05 normalized
 * time, starting at a random point in that clip.
 */
using System;
using UnityEngine;

public class CharacterRunBehaviour : StateMachineBehaviour 
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AnimatorStateInfo nextState = animator.GetNextAnimatorStateInfo(layerIndex);
        animator.CrossFade(nextState.fullPathHash, 0.05f, layerIndex, UnityEngine.Random.value);
    }
}
