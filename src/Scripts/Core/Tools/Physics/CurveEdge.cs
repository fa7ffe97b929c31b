/*
 * Copies a Curve's points into the EdgeCollider2D on the same object.
 */
using System.Collections.Generic;
using Scripts.Core.Tools.Curves;
using UnityEngine;

namespace Scripts.Core.Tools.Physics
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(EdgeCollider2D))]
	public class CurveEdge : MonoBehaviour
	{
		public Curve Curve;

		private EdgeCollider2D edge;

		private void Start()
		{
			edge = GetComponent<EdgeCollider2D>();
			UpdatePoints();
		}

		private void Update()
		{
			if (!Application.isEditor || Curve == null)
			{
				return;
			}
			UpdatePoints();
		}

		private void UpdatePoints()
		{
			// Never writes while the game is playing; during play the collider keeps the last
			// points set in the editor.
			if (Application.isPlaying || Curve == null)
			{
				return;
			}
			List<Vector3> curve = Curve.GetCurve();
			Vector2[] points = new Vector2[curve.Count];
			for (int i = 0; i < curve.Count; i++)
			{
				// The implicit Vector3-to-Vector2 conversion drops z.
				points[i] = curve[i];
			}
			edge.points = points;
		}
	}
}
