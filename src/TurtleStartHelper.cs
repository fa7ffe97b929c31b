/*
 * Passes this object and the PlayerOnly layer to LayerHelper.SetLayerRecursively.
 */
using UnityEngine;

public class TurtleStartHelper : MonoBehaviour
{
    public void SetTurtleFree()
    {
        LayerHelper.SetLayerRecursively(gameObject, LayerHelper.PlayerOnly);
    }
}
