/*
 * Exiting the attached animator state calls DispatchChapter4FallEnd on the active player
 * controller.
 */
using UnityEngine;

public class Chapter4FallEndBehaviour : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameSceneManager.instance.GetActivePlayerController().DispatchChapter4FallEnd();
	}
}
