using UnityEngine;

public class PullPushableStone : PullPushable
{
    protected override void Start()
    {
        base.Start();
        SetSoundMaterial("Stone");
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (midTouch != null)
        {
            if (midTouch.GetComponent<PullPushableLog>() != null)
            {
                // On a log the stone takes half the log's mass; otherwise the original mass is
                // restored each step, undoing outside changes.
                _rb.mass = midTouch.GetComponent<Rigidbody>().mass / 2;
            } else
            {
                _rb.mass = _originalMass; // w przypadku ustawiania przez eventy to jest mo¿liwe, ¿e reset masy
            }
        } else
        {
            _rb.mass = _originalMass; // w przypadku ustawiania przez eventy to jest mo¿liwe, ¿e reset masy
        }
    }
}
