using UnityEngine;

/// <summary>
/// Put beside an SFLever: the first use of the lever while it is disabled shows this dialogue.
/// </summary>
public class LeverDisableDialogue : MonoBehaviour
{
    public int dialogueID;
    private bool dialogueShown;

    public void ShowDialogue()
    {
        if (!dialogueShown)
        {
            DialogueManager.instance.ShowDialogue(dialogueID);
            dialogueShown = true;
        }
    }
}
