/*
 * Each physics step, before the base PlayerKiller step runs, this checks whether the boulder
 * overlaps the active player's body and, if so, pushes the boulder 0.05 units along x away from
 * the player. The check can be switched off through checkPlayerInterception.
 */
using UnityEngine;

public class SmallBoulder : PlayerKiller
{
    [HideInInspector]
    public PlayerControllerv1 _controller;
    private Vector3 _capsuleCenterOffset;

    [HideInInspector]
    public bool checkPlayerInterception = true;

    protected override void Start()
    {
        base.Start();
        _capsuleCenterOffset = new Vector3(0, 0.25f, 0);
    }

    protected override void FixedUpdate()
    {
        _controller = GameSceneManager.instance.GetActivePlayerController();
        if(_controller != null && checkPlayerInterception)
        {
            // The capsule endpoints sit 0.25 above and below the player's origin with radius 0.3,
            // giving a shape 1.1 tall. It only hits the two dynamic environment layers and skips
            // triggers.
            Collider[] colls = Physics.OverlapCapsule(_controller.transform.position + _capsuleCenterOffset,
                _controller.transform.position - _capsuleCenterOffset,
                0.3f,
                LayerMask.GetMask(LayerHelper.DynamicEnvironment, LayerHelper.DynamicEnvironment2),
                QueryTriggerInteraction.Ignore);
            if (colls.Length > 0)
            {
                for (int i = 0; i < colls.Length; ++i)
                {
                    if (colls[i].gameObject == gameObject)
                    {
                        // For example, with the player at x 2 and the boulder at x 2.3, the
                        // difference is -0.3, so the boulder moves to 2.35, away from the player.
                        if(_controller.transform.position.x - _rb.transform.position.x < 0)
                        {
                            _rb.transform.position += new Vector3(0.05f, 0, 0);
                        }
                        else
                        {
                            _rb.transform.position += new Vector3(-0.05f, 0, 0);
                        }
                    }
                }
            }
        }
        
        base.FixedUpdate();
    }
}
