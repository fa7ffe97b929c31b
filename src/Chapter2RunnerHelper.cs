/*
 * Turns off player interception on a PullPushable on the same object, if one exists.
 */
using UnityEngine;

public class Chapter2RunnerHelper : MonoBehaviour
{
	private void Start()
	{
		PullPushable pullPushable = GetComponent<PullPushable>();
		if (pullPushable != null)
		{
			pullPushable.checkPlayerInterception = false;
		}
	}
}
