using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.Tools.Curves
{
	/// <summary>
	/// Curve made directly from a list of points edited on the component.
	/// </summary>
	public class PointCurve : Curve
	{
		public List<Vector3> Points;

		public PointCurve()
		{
			// A new component defaults to two points, at x = -1 and x = 1.
			Points = new List<Vector3>();
			Points.Add(new Vector3(-1f, 0f, 0f));
			Points.Add(new Vector3(1f, 0f, 0f));
		}

		public override List<Vector3> GetCurve()
		{
			// Returns the list itself, so a caller that changes it changes this curve.
			return Points;
		}
	}
}
