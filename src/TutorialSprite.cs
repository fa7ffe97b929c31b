/*
 * Registers with TutorialManager on Start and unregisters on destroy. It sets the animator's
 * Controller flag to true for controller input and false for any other, skipping the change while
 * the animator is inactive.
 */
using UnityEngine;

public class TutorialSprite : MonoBehaviour
{
    private Animator anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        TutorialManager.instance.AddSprite(this);
    }

    public void ChangeAnimation(GameSceneManager.InputType type)
    {
        if (anim.isActiveAndEnabled)
        {
            if (type == GameSceneManager.InputType.controller)
            {
                anim.SetBool("Controller", true);
            }
            else
            {
                anim.SetBool("Controller", false);
            }
        }
    }

    private void OnDestroy()
    {
        TutorialManager.instance.RemoveSprite(this);
    }
}
