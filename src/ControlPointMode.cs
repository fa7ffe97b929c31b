/// <summary>
/// How a control point's neighbours are joined: freely, along one line, or mirrored.
/// </summary>
public enum ControlPointMode
{
    Free,
    Aligned,
    Mirrored
}
