/*
 * Starts a new game, with argument 2, on any key press.
 */
using UnityEngine;

public class EndCardManager : MonoBehaviour
{
	private void Update()
	{
		if (Input.anyKeyDown)
		{
			GameManager.Instance.NewGame(2);
		}
	}
}
