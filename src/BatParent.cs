/*
 * Sends every child bat into flight, each after its own random delay.
 */
using UnityEngine;

public class BatParent : MonoBehaviour
{
	private BatAnimationController[] bats;

	private void Start()
	{
		bats = GetComponentsInChildren<BatAnimationController>();
	}

	public void StartFly()
	{
		for (int i = 0; i < bats.Length; i++)
		{
			// The loop variable is copied so each delegate captures its own index rather than the
			// final value of i.
			int j = i;
			// Each bat starts between 0 and 0.4 seconds after the call, so they do not lift off
			// together.
			TimeManager.instance.StartTimer(Random.Range(0f, 0.4f), delegate
			{
				bats[j].Fly();
			});
		}
	}
}
