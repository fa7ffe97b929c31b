/*
 * Moves UI selection to defaultSelected when the button handler runs, and leaves selection
 * unchanged if none is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectSceneButton : MonoBehaviour
{
    public GameObject defaultSelected;

    public void OnSelectSceneButtonClicked()
    {
        if (defaultSelected != null)
        {
            EventSystem.current.SetSelectedGameObject(defaultSelected);
        }
    }
}
