using UnityEngine;

public class BarricadeControlHelper : MonoBehaviour
{
	/// <summary>
	/// Runs on each enable and hides this object again unless a barricade is active.
	/// </summary>
	private void OnEnable()
	{
		if (GameSceneManager.instance.barricadeActive)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
