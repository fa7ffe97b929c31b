/*
 * Drives one bat's Animator, giving each bat a random starting value and a trigger to take off.
 */
using UnityEngine;

public class BatAnimationController : MonoBehaviour
{
	private Animator _anim;

	private void Start()
	{
		_anim = GetComponent<Animator>();
		// Random.Range with floats includes both ends, so the value lies in [0, 1].
		_anim.SetFloat("offset", Random.Range(0f, 1f));
	}

	public void Fly()
	{
		_anim.SetTrigger("startFly");
	}
}
