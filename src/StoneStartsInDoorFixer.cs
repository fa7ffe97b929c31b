using UnityEngine;

public class StoneStartsInDoorFixer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Marks the door occupied at start. Requires an SFDoor on the same object.
        GetComponent<SFDoor>().SetIsOccupied(true);
    }
}
