/*
 * Plays the wall's break animation by firing its "breakWall" trigger.
 */
using UnityEngine;

public class BigWallAnimationController : MonoBehaviour
{
	public void Break()
	{
		GetComponent<Animator>().SetTrigger("breakWall");
	}
}
