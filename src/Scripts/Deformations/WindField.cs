using UnityEngine;

namespace Scripts.Deformations
{
	/// <summary>
	/// Wind field that gives a sideways push varying along x.
	/// </summary>
	public class WindField : DeformationBase
	{
		public float Pover = 0.02f;

		private float phase = 0.13f;

		private float speedPhase = 0.12f;

		private float driftPhase = 0.17f;

		private void Update()
		{
			// The steps are per frame, not per second, so the drift speed depends on frame rate.
			driftPhase += 0.0015f;
			speedPhase += Mathf.Cos(driftPhase) * 0.001f;
			phase += Mathf.Cos(speedPhase) * Pover;
		}

		public override Vector3 ByPoint(Vector3 position)
		{
			// The result is always between -1 and 1, with no y or z part.
			float x = Mathf.Cos(phase + position.x * 20f);
			return new Vector3(x, 0f, 0f);
		}
	}
}
