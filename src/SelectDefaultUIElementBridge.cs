/*
 * Gives each menu screen a method that moves the event system's selection to that screen's default
 * element, which is where keyboard or gamepad navigation then starts. Each method does nothing
 * when its field is unassigned, and the current selection stays as it was.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectDefaultUIElementBridge : MonoBehaviour
{
    public GameObject mainMenuDefault;
    public GameObject sceneSelectionDefault;
    public GameObject optionsDefault;
    public GameObject extrasDefault;
    public GameObject collectiblesDefault;
    public GameObject collectibleDefault;
    public GameObject controlsDefault;

    public void OnMainMenu()
    {
        if(mainMenuDefault != null)
        {
            // Needs an EventSystem to be present in the scene when called, because
            // EventSystem.current is used directly.
            EventSystem.current.SetSelectedGameObject(mainMenuDefault);
        }
    }

    public void OnSceneSelection()
    {
        if(sceneSelectionDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(sceneSelectionDefault);
        }
    }

    public void OnOptions()
    {
        if(optionsDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(optionsDefault);
        }
    }

    public void OnExtras()
    {
        if(extrasDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(extrasDefault);
        }
    }

    public void OnCollectibles()
    {
        if(collectiblesDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(collectiblesDefault);
        }
    }

    public void OnCollectible()
    {
        if(collectibleDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(collectibleDefault);
        }
    }

    public void OnControls()
    {
        if(controlsDefault != null)
        {
            EventSystem.current.SetSelectedGameObject(controlsDefault);
        }
    }
}
