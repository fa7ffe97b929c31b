using UnityEngine;

namespace Scripts.Deformations
{
	/// <summary>
	/// Base for fields that map a position to an offset vector.
	/// </summary>
	public abstract class DeformationBase : MonoBehaviour
	{
		public abstract Vector3 ByPoint(Vector3 position);
	}
}
