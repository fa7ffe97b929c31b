/*
 * Makes this object's active state match the scene's barricade flag each time it is enabled.
 */
using UnityEngine;

public class BarricadeControlHelper : MonoBehaviour
{
	private void OnEnable()
	{
		if (GameSceneManager.instance.barricadeActive)
		{
			gameObject.SetActive(true);
		}
		else
		{
			// Turning off from inside OnEnable undoes the enable that just happened.
			gameObject.SetActive(false);
		}
	}
}
