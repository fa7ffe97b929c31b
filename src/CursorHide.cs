using UnityEngine;

public class CursorHide : MonoBehaviour
{
    public bool visible;

    // Start is called before the first frame update
    void Start()
    {
        // Applied once at start; nothing here restores the cursor later.
        Cursor.visible = visible;
    }
}
