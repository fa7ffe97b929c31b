using UnityEngine;

/// <summary>
/// On the magical form: sends it back to the body and passes it through passable walls.
/// </summary>
public class MagicalProjection : MonoBehaviour
{
    private PlayerControllerv1 controller;

    // Use this for initialization
    void Start()
    {
        controller = GetComponent<PlayerControllerv1>();
        controller.OnMagicalFormWallPass += WallPass;
    }

    public void Exit()
    {
        GameSceneManager.instance.playerController.GetComponent<MagicForm>().Exit();
    }

    void WallPass(PassableWall wall)
    {
        if (wall == null || !wall.passable) return;

        // The sides are offsets from the wall; the form goes to the side it is not on.
        Vector3 target = wall.transform.position + (transform.position.x < wall.transform.position.x ? wall.rightSide : wall.leftSide);
        if (PlayerControllerv1.IsPositionAvailable(target, ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Player, LayerHelper.PullPushColliders, LayerHelper.Camera, LayerHelper.Ignore)))
        {
            transform.position = target;
            if (controller.OnMagicalFormWallPassSuccess != null) controller.OnMagicalFormWallPassSuccess();
        }
    }
}
