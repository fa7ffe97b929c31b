/*
 * Leaving the attached animator state calls DispatchChapter2CheckpointEnd on the scene's active
 * player controller.
 */
using UnityEngine;

public class Chapter2CutsceneEndBehaviour : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameSceneManager.instance.GetActivePlayerController().DispatchChapter2CheckpointEnd();
	}
}
