/*
 * Starts a looping door sound when its Animator state is entered.
 */
using UnityEngine;

public class DoorStopBehaviour : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		AkSoundEngine.PostEvent("DoorLoopStart", animator.gameObject);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The loop is ended before the stop sound is posted.
		AkSoundEngine.PostEvent("DoorLoopEnd", animator.gameObject);
		AkSoundEngine.PostEvent("DoorStopSound", animator.gameObject);
	}
}
