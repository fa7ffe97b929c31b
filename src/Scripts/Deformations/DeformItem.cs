using UnityEngine;

namespace Scripts.Deformations
{
	/// <summary>
	/// Pairs a point with the impulse applied at it.
	/// </summary>
	public struct DeformItem
	{
		public Vector3 Point;

		public Vector3 Impulse;

		public DeformItem(Vector3 point, Vector3 impulse)
		{
			Point = point;
			Impulse = impulse;
		}
	}
}
