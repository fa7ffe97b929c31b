using UnityEngine;

/// <summary>
/// Trigger that switches the active room number when the player or the magical form enters. Other
/// tags are ignored.
/// </summary>
public class RoomHandler : MonoBehaviour
{
    [HideInInspector]
    public int activeRooms;
    public GameSceneManager sceneManager;

    /*Var used to see which collider has entered the trigger,
     * Based on which tag it has, it changes the activeRooms number, controling the UI image and parallax layers.*/
    public void OnTriggerEnter(Collider col)
    {
        /*If a player enters the trigger, changes the activeRooms number*/
        if (col.CompareTag(TagHelper.Player))
        {
            // Both managers receive the same room number. The second argument is true only for the
            // magical form.
            GameSceneManager.instance.SetActiveRooms(activeRooms, false, false);
            /* This makes the set Rooms script work on the static scene*/
            StaticSceneManager.instance.SetActiveRooms(activeRooms, false, false);
        }
        /*If the magical form enters the trigger, changes the activeRooms number for it*/
        else if (col.CompareTag(TagHelper.MagicalForm))
        {
            GameSceneManager.instance.SetActiveRooms(activeRooms, true, false);
            StaticSceneManager.instance.SetActiveRooms(activeRooms, true, false);
        }
    }
}
