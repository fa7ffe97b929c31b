/*
 * Makes a crystal glow in repeating cycles.
 */
using UnityEngine;

/// <summary>
/// Progress is t cubed divided by time, so the glow starts slowly and speeds up.
/// </summary>
public class CrystalEmission : MonoBehaviour
{
	public float minEmission;

	public Vector2 maxEmission;

	public float minTime;

	public float maxTime;

	public Light light;

	public float minLight;

	public float maxLight;

	private float t;

	private float time;

	private float waitTime;

	private float randomMaxEmission;

	private bool timerStarted;

	private bool increasing;

	private Renderer rend;

	private void Start()
	{
		rend = GetComponent<Renderer>();
	}

	private void Update()
	{
		if (!timerStarted)
		{
			time = Random.Range(minTime, maxTime);
			// A negative threshold for t cubed on the way down: waitTime -8 keeps the crystal dark
			// until t reaches -2, about 2 seconds at minimum.
			waitTime = Random.Range(-10f, -1f);
			randomMaxEmission = Random.Range(maxEmission.x, maxEmission.y);
			timerStarted = true;
			increasing = true;
			t = 0f;
		}
		if (increasing)
		{
			t += TimeManager.DeltaTime;
			// Example: with time 8, the rise lasts until t is 2 seconds, because 2³ = 8.
			if (t * t * t < time)
			{
				float emission = Mathf.Lerp(minEmission, randomMaxEmission, t * t * t / time);
				light.intensity = minLight + t * t * t / time * (maxLight - minLight);
				rend.material.SetFloat("_EmissionColor", emission);
				return;
			}
			rend.material.SetFloat("_EmissionColor", randomMaxEmission);
			light.intensity = minLight + t * t * t / time * (maxLight - minLight);
			increasing = false;
			return;
		}
		// t counts back down from its peak, so the fall mirrors the rise.
		t -= TimeManager.DeltaTime;
		if (t * t * t > 0f)
		{
			float emission = Mathf.Lerp(minEmission, randomMaxEmission, t * t * t / time);
			light.intensity = minLight + t * t * t / time * (maxLight - minLight);
			rend.material.SetFloat("_EmissionColor", emission);
		}
		else if (t * t * t < waitTime)
		{
			rend.material.SetFloat("_EmissionColor", minEmission);
			light.intensity = minLight;
			// Clearing the flag makes the next frame roll new random values for a fresh cycle.
			timerStarted = false;
		}
		else
		{
			rend.material.SetFloat("_EmissionColor", minEmission);
			light.intensity = minLight;
		}
	}
}
