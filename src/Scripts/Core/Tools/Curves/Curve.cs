using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.Tools.Curves
{
	/// <summary>
	/// Base component for anything that can supply an ordered list of points.
	/// </summary>
	public abstract class Curve : MonoBehaviour
	{
		public abstract List<Vector3> GetCurve();
	}
}
