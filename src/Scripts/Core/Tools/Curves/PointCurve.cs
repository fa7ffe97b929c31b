using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.Tools.Curves
{
	public class PointCurve : Curve
	{
		public List<Vector3> Points;

		/// <summary>
		/// Defaults to a two-point segment from (-1,0,0) to (1,0,0).
		/// </summary>
		public PointCurve()
		{
			List<Vector3> list = new List<Vector3>();
			list.Add(new Vector3(-1f, 0f, 0f));
			list.Add(new Vector3(1f, 0f, 0f));
			Points = list;
		}

		public override List<Vector3> GetCurve()
		{
			// Returns the stored list itself, not a copy.
			return Points;
		}
	}
}
