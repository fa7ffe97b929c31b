/*
 * Shows the end-demo image when a player or magical-form collider enters the trigger, or when
 * StartTransition is called, and changes to scene 0 five seconds later; each call starts another
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class EndDemoTransition : MonoBehaviour
{
	public GameObject EndDemoImage;

	// Use this for initialization
	void Start()
	{

	}

	public void StartTransition()
	{
		EndDemoImage.SetActive(true);
		StartCoroutine(ReturnMainMenuCoroutine());
	}

	private IEnumerator ReturnMainMenuCoroutine()
	{
		yield return new WaitForSeconds(5f);
		GameSceneManager.instance.ChangeScene(0); //Return to menu
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(TagHelper.Player) || other.CompareTag(TagHelper.MagicalForm)) StartTransition();
	}
}
