/*
 * Shows one dialogue, once, after a set delay, the first time a collider tagged as a barricade
 * enters this trigger.
 */
using UnityEngine;

public class BaricadeDialogueTrigger : MonoBehaviour
{
	public int dialogueID;
	public float delay;
	private bool dialogueShown;

	private void OnTriggerEnter(Collider coll)
	{
		if (coll.CompareTag(TagHelper.Barricade) && !dialogueShown)
		{
			TimeManager.instance.StartTimer(delay, delegate
			{
				DialogueManager.instance.ShowDialogue(dialogueID);
			});
			// The flag is set right away, before the timer fires, so repeat entries during the
			// delay cannot queue a second dialogue.
			dialogueShown = true;
		}
	}
}
