/*
 * On entering its animator state, asks a TurtleSwimPositionAdjuster under the animator to shift
 * position, with direction and delay set for each state.
 */
using UnityEngine;

public class TurtleSwimBehaviour : StateMachineBehaviour
{
    public bool isSwimEnter;
    public float adjustDelay;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        TurtleSwimPositionAdjuster adjuster = animator.GetComponentInChildren<TurtleSwimPositionAdjuster>();
        if(adjuster != null)
        {
            adjuster.Adjust(isSwimEnter, adjustDelay);
        }
    }
}
