using UnityEngine;

// ControlPoints just hold enough information for the Curve class to handle
// the interpolation between each point. Including mode allows connect points
// to behave one way or the other.
[System.Serializable]
public class ControlPoint {
	public Vector3 position;
	public ControlPointMode mode;
	
	public bool unfolded=true;
	
	/// <summary>
	/// Mode is assigned before position; both are plain field writes, so the order has no effect.
	/// </summary>
	public ControlPoint(Vector3 v, ControlPointMode m) {
		this.mode = m;
		position = v;
	}
}
