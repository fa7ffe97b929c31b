/*
 * Shows the controller help panel only when the active input device is a controller.
 */
using UnityEngine;

public class ControlsHelper : MonoBehaviour
{
	public GameObject keyboard;

	public GameObject controller;

	private void OnEnable()
	{
		if (GameSceneManager.instance.GetActiveInputDevice() == GameSceneManager.InputType.controller)
		{
			keyboard.SetActive(false);
			controller.SetActive(true);
		}
		else
		{
			keyboard.SetActive(true);
			controller.SetActive(false);
		}
	}
}
