using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A camera path, found by id from checkpoint data. Points are local to this object and ordered by
/// increasing x; the camera moves along the straight segments between them.
/// </summary>
public class CameraSpline : MonoBehaviour
{
    public int id;
    public List<ControlPoint> points;

    /// <summary>
    /// The point of the path at the given world x, held at the end points beyond them.
    /// </summary>
    public Vector3 GetPoint(float x)
    {
        Vector3 previous = transform.TransformPoint(points[0].position);
        if (x <= previous.x)
        {
            return previous;
        }

        for (int i = 1; i < points.Count; i++)
        {
            Vector3 next = transform.TransformPoint(points[i].position);
            if (x < next.x)
            {
                return Vector3.Lerp(previous, next, (x - previous.x) / (next.x - previous.x));
            }
            previous = next;
        }
        return previous;
    }
}
