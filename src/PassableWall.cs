/*
 * Holds two side vectors, which Reset sets to one unit right and one unit left, and a passable
 * flag that SetPassable toggles.
 */
using UnityEngine;

public class PassableWall : MonoBehaviour
{
    public Vector3 rightSide;
    public Vector3 leftSide;
    public bool passable = true;

    private void Reset()
    {
        rightSide = new Vector3(1f, 0f, 0f);
        leftSide = new Vector3(-1f, 0f, 0f);
    }

    public void SetPassable(bool b)
    {
        passable = b;
    }
}
