using UnityEngine;

//This class will be used to animate extra door mechanism
// The mechA or /B etc. of a given door

public class SFDoorMechanism : MonoBehaviour
{
    Animator _anim;

	// Use this for initialization
	void Start ()
    {
        _anim = GetComponent<Animator>(); 
	}
	
    public void SetAnimOpen(bool b)
    {
        // Looked up again here because a door can call this before this object's Start has run.
        _anim = GetComponent<Animator>();

        if (_anim != null)
        {
            if (b)
            {
                _anim.Play("Open");
            }
            else
            {
                _anim.Play("Closed");
            }

            _anim.SetBool("open", b);
        }
    }

    /// <summary>
    /// Only sets the bool, so the animator transitions instead of jumping; does nothing before
    /// Start has cached the Animator.
    /// </summary>
    public void OpenClose(bool b)
    {
        if (_anim != null)
        {
            _anim.SetBool("open", b);
        }
    }
}
