/// <summary>
/// Holds tag names as static string fields, each value equal to its field name. Scripts can pass
/// TagHelper.Player and similar fields wherever a tag string is needed instead of writing the
/// literal.
/// </summary>
public static class TagHelper 
{
    public static string Untagged = "Untagged";
    public static string EditorOnly = "EditorOnly";
    public static string MainCamera = "MainCamera";
    public static string Player = "Player";

    public static string Ground = "Ground"; public static string Ledge = "Ledge"; public static string Wall = "Wall";
    public static string PullPush0 = "PullPush0"; public static string PullPush1 = "PullPush1";
    public static string Water = "Water"; public static string RedPlatform = "RedPlatform"; public static string YellowPlatform = "YellowPlatform";
    public static string PullPushCollider = "PullPushCollider";
    public static string MagicalForm = "MagicalForm";
    public static string PassableWall = "PassableWall";
    public static string Barricade = "Barricade";
}
