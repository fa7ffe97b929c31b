/*
 * Collects TutorialSprite prompts as they register and unregister, and ChangeAnimation passes the
 * input type to each registered one in list order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's tutorial prompts and switches them all to the active input device.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager instance = null;

    private List<TutorialSprite> sprites = new List<TutorialSprite>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A sprite added twice gets each change twice; RemoveSprite takes out only one entry.
    /// </summary>
    public void AddSprite(TutorialSprite sprite)
    {
        sprites.Add(sprite);
    }

    public void RemoveSprite(TutorialSprite sprite)
    {
        sprites.Remove(sprite);
    }

    public void ChangeAnimation(GameSceneManager.InputType type)
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].ChangeAnimation(type);
        }
    }
}
