/*
 * Writes a random value between 0 and range into the Animator's "offset" float parameter once, at
 * start.
 */
using UnityEngine;

public class AnimationOffsetHandler : MonoBehaviour
{
    public float range;

    private Animator _anim;

    void Start()
    {
        _anim = GetComponent<Animator>();
        _anim.SetFloat("offset", Random.Range(0, range));
    }
}
