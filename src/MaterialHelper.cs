/*
 * Scrolls the main texture offset of this object's material over time while offsetSlide is on,
 * using the TimeManager clock.
 */
using UnityEngine;

public class MaterialHelper : MonoBehaviour
{
    public bool offsetSlide;
    public float offsetSpeedX;
    public float offsetSpeedY;

    private Renderer rend;
    private Vector2 offsetVector;
    private float time;
    // Start is called before the first frame update
    void Start()
    {
        rend = GetComponent<Renderer>();
        offsetVector = rend.material.GetTextureOffset("_MainTex");
    }

    void Update()
    {
        // Time keeps accumulating even while offsetSlide is off, so turning it on jumps straight
        // to the offset for the total elapsed time.
        time += TimeManager.DeltaTime;
        if (offsetSlide)
        {
            offsetVector.x = time * offsetSpeedX;
            offsetVector.y = time * offsetSpeedY;
            // Wraps the offset into one tile. C# % keeps the sign, so a negative speed gives
            // values in (-1, 0]; for example, -1.3 becomes -0.3.
            offsetVector.x %= 1f;
            offsetVector.y %= 1f;
            rend.material.SetTextureOffset("_MainTex", offsetVector);
        }
    }
}
