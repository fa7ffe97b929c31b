/*
 * Animates the end-scene particle system with tagged timers.
 */
using UnityEngine;

/// <summary>
/// Both timers use one tag, so OnDestroy cancels whichever is still running.
/// </summary>
public class EndGameParticleHelper : MonoBehaviour
{
	private ParticleSystem _part;

	private void Start()
	{
		_part = GetComponent<ParticleSystem>();
	}

	public void StopRain()
	{
		// t is captured by the delegate and holds the elapsed time between its calls.
		float t = 0f;
		// Particle modules are views onto the live system, so changes made through this local copy
		// take effect.
		ParticleSystem.EmissionModule emission = _part.emission;
		TimeManager.instance.StartTimer(5f, delegate
		{
			t += TimeManager.DeltaTime;
			// Rate falls linearly: at t = 2.5 it is 1000 particles per second.
			emission.rateOverTime = Mathf.Lerp(2000f, 0f, t / 5f);
		}, delegate
		{
			emission.enabled = false;
		}, "EndGameParticle");
	}

	private void OnDestroy()
	{
		TimeManager.instance.CancelTimerWithTag("EndGameParticle");
	}

	public void CastSpell()
	{
		float t = 0f;
		ParticleSystem.VelocityOverLifetimeModule lifetime = _part.velocityOverLifetime;
		ParticleSystem.EmissionModule emission = _part.emission;
		TimeManager.instance.StartTimer(1f, delegate
		{
			t += TimeManager.DeltaTime;
			// Upward speed multiplier rises from 0 to 15 over one second.
			lifetime.yMultiplier = Mathf.Lerp(0f, 15f, t / 1f);
		}, delegate
		{
			emission.enabled = false;
		}, "EndGameParticle");
	}
}
