/*
 * Leaving the attached animator state calls DispatchChapter3CheckpointEnd on the scene's active
 * player controller.
 */
using UnityEngine;

public class Chapter3CutsceneEndBehaviour : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameSceneManager.instance.GetActivePlayerController().DispatchChapter3CheckpointEnd();
	}
}
