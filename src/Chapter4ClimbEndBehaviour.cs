/*
 * Exiting the attached animator state calls DispatchChapter4ClimbEnd on the active player
 * controller.
 */
using UnityEngine;

public class Chapter4ClimbEndBehaviour : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameSceneManager.instance.GetActivePlayerController().DispatchChapter4ClimbEnd();
	}
}
