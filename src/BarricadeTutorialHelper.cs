using UnityEngine;

/// <summary>
/// Shows the tutorial sprite only while a Barricade component is still found under this object.
/// </summary>
public class BarricadeTutorialHelper : MonoBehaviour
{
    private Barricade bar = null;
    private SpriteRenderer tutorialSpriteRenderer = null;

    /*Start is called once before the first execution of Update after the MonoBehaviour is created.
     * This method is used to initialize variables*/
    void Start()
    {
        //Set tutorialSpriteRenderer variable with the sprite renderer componenet from the child GameObject of the Barricade Object.
        tutorialSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    /*This method is called once per step, and it is where all the required calculations, such as movement, are made*/
    void Update()
    {
        /*If the Barricade script in the child components is not null, then enable the sprite renderer's component of the child object
         (the one that holds the bow and arrows for the tutorial). Otherwise, leave it disabled.*/
        bar = GetComponentInChildren<Barricade>();
        // Looked up every frame, so the sprite hides on the next frame after the Barricade is
        // destroyed or its object is deactivated, since inactive children are not searched.
        if (bar != null)
        {
            tutorialSpriteRenderer.enabled = true;
        }
        else
        {
            tutorialSpriteRenderer.enabled = false;
        }
    }
}
