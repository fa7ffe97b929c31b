/*
 * Holds layer names as static strings and applies a layer by name to an object and its whole
 * hierarchy. Each string has to match a layer defined in the project's layer settings for
 * NameToLayer to resolve it.
 */
using UnityEngine;

public class LayerHelper
{
    /// <summary>
    /// These are static fields rather than constants, so any code can reassign them at runtime.
    /// </summary>
    public static string DynamicEnvironment = "Dynamic Environment";
    public static string DynamicEnvironment2 = "Dynamic Environment 2";
    public static string StaticEnvironment = "Static Environment";
    public static string StaticEnvironment2 = "Static Environment 2";
    public static string StaticEnvironment3 = "Static Environment 3";
    public static string Player = "Player";
    public static string PlayerOnly = "PlayerOnly";
    public static string PlayerKiller = "PlayerKiller";
    public static string TrapBullet = "TrapBullet";
    public static string Water = "Water";
    public static string Default = "Default";
    public static string TransparentFX = "TransparentFX";
    public static string IgnoreRaycast = "Ignore Raycast";
    public static string UI = "UI";
    public static string Wall = "Wall";
    public static string Interactible = "Interactible";
    public static string CausticBackground = "Caustic Background";
    public static string MagicalForm = "Magical Form";
    public static string Ignore = "Ignore";
    public static string CaveBackground = "Cave Background";
    public static string PullPushColliders = "PullPushColliders";
    public static string IgnorePlayer = "IgnorePlayer";
    public static string Camera = "Camera";

    /// <summary>
    /// Resolves the name at each recursion level and descends depth first into every child.
    /// NameToLayer returns -1 for an unknown name, and in that case nothing changes, neither this
    /// object nor its children. For example, a misspelt name leaves the whole tree untouched.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, string newLayer)
    {
        var layerVal = LayerMask.NameToLayer(newLayer);
        if(layerVal != -1) {
            obj.layer = layerVal;
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }
    }
}
