/*
 * Lets a scene object show a dialogue by index through the DialogueManager singleton.
 */
using UnityEngine;

public class DialogueBridge : MonoBehaviour
{
    public void StartDialogue(int i)
    {
        DialogueManager.instance.ShowDialogue(i);
    }
}
