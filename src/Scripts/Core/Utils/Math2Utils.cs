/*
 * 2D geometry helpers.
 */
using UnityEngine;

namespace Scripts.Core.Utils
{
	public class Math2Utils
	{
		public const float Pi2 = (float)System.Math.PI * 2f;

		/// <summary>
		/// Angle is in radians: center (0,0), angle Pi2/4, radius 2 gives about (0,2).
		/// </summary>
		public static Vector2 ToCartesian(Vector2 center, float angle, float radius)
		{
			float x = center.x + radius * Mathf.Cos(angle);
			float y = center.y + radius * Mathf.Sin(angle);
			return new Vector2(x, y);
		}

		/// <summary>
		/// Normal at point i, built from the direction between its neighbours; an end point uses
		/// its single neighbour, so at least two points are needed.
		/// </summary>
		public static Vector3 GetNormal(Vector3[] points, int i)
		{
			Vector3 direction;
			if (i == 0)
			{
				direction = (points[i] - points[i + 1]).normalized;
			}
			else if (i == points.Length - 1)
			{
				direction = (points[i - 1] - points[i]).normalized;
			}
			else
			{
				direction = (points[i - 1] - points[i + 1]).normalized;
			}
			// Rotates the direction to (y, -x) and drops z: for points along +x, the middle one
			// gets (0,1).
			return new Vector3(direction.y, -direction.x);
		}
	}
}
