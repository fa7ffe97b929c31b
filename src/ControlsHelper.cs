using UnityEngine;

public class ControlsHelper : MonoBehaviour
{
	public GameObject keyboard;

	public GameObject controller;

	/// <summary>
	/// Controller hints only for controller input; every other device gets the keyboard hints.
	/// </summary>
	private void OnEnable()
	{
		if (GameSceneManager.instance.GetActiveInputDevice() == GameSceneManager.InputType.controller)
		{
			keyboard.SetActive(value: false);
			controller.SetActive(value: true);
		}
		else
		{
			keyboard.SetActive(value: true);
			controller.SetActive(value: false);
		}
	}
}
