/*
 * Scrolls the credits upward once StartCredits is called.
 */
using UnityEngine;

public class CreditsHelper : MonoBehaviour
{
	private bool started;

	private RectTransform rect;

	public RectTransform creditsEnd;

	public RectTransform musicEnd;

	public RectTransform endPoint;

	private Vector3 changeVec;

	private bool changeStarted;

	private int scrollMultiplier = 1;

	public float coeff = 30f;

	public void Start()
	{
		rect = GetComponent<RectTransform>();
		changeVec = new Vector3(0f, 0f, 0f);
	}

	public void Update()
	{
		// changeStarted freezes scrolling after the scene change is requested, so the change is
		// asked for only once.
		if (!changeStarted && started)
		{
			if (Input.anyKey)
			{
				scrollMultiplier = 5;
			}
			else
			{
				scrollMultiplier = 1;
			}
			// The rise is coeff units per second scaled by frame time: 30 normally, and 150 while
			// any key is held.
			changeVec.y = TimeManager.DeltaTime * coeff * scrollMultiplier;
			rect.position += changeVec;
			if (musicEnd.position.y > endPoint.position.y)
			{
				// This runs on every frame that the marker stays above the end point, not only on
				// the first.
				AkSoundEngine.PostEvent("Stop_Chapter4Final", StaticSceneManager.instance.gameObject);
			}
			if (creditsEnd.position.y > endPoint.position.y)
			{
				changeStarted = true;
				GameSceneManager.instance.ChangeScene((int)GameSceneManager.GameScene.EndGame);
			}
		}
	}

	public void StartCredits()
	{
		started = true;
	}
}
