/*
 * Tweens five scene lights to new colors over the same 5 seconds.
 */
using UnityEngine;

public class EndGameLightsHandler : MonoBehaviour
{
	public Light top;

	public Light leftSpot;

	public Light leftPoint;

	public Light rightSpot;

	public Light rightPoint;

	public void StartLightChangingSequence()
	{
		// iTween.ColorTo runs on the GameObject and returns at once, so all five tweens run in
		// parallel.
		iTween.ColorTo(leftSpot.gameObject, new Color(1f, 184f / 255f, 120f / 255f), 5f);
		iTween.ColorTo(rightSpot.gameObject, new Color(1f, 184f / 255f, 120f / 255f), 5f);
		iTween.ColorTo(leftPoint.gameObject, new Color(219f / 255f, 160f / 255f, 160f / 255f), 5f);
		iTween.ColorTo(rightPoint.gameObject, new Color(219f / 255f, 160f / 255f, 160f / 255f), 5f);
		iTween.ColorTo(top.gameObject, new Color(1f, 178f / 255f, 128f / 255f), 5f);
	}
}
