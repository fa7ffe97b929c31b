using UnityEngine;

/// <summary>
/// Keeps the main camera on the active player's cameraFollowBone, playerOffsetY above it at depth
/// playerZ, or on the followed spline at the bone's x. Checkpoints save and restore these values.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager instance = null;

    public float playerOffsetY = 5f;
    public float playerZ = -17f;
    public bool playerFollowSpline;
    public CameraSpline playerSpline;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // After the player has moved this frame, on the bone its controller names for the camera.
    private void LateUpdate()
    {
        Vector3 player = GameSceneManager.instance.GetActivePlayerController().cameraFollowBone.position;
        if (playerFollowSpline)
        {
            Camera.main.transform.position = playerSpline.GetPoint(player.x);
        }
        else
        {
            Camera.main.transform.position = new Vector3(player.x, player.y + playerOffsetY, playerZ);
        }
    }

    public void LoadPlayerData(float offsetY, float z, bool followSpline, CameraSpline spline)
    {
        playerOffsetY = offsetY;
        playerZ = z;
        playerFollowSpline = followSpline;
        playerSpline = spline;
    }

    public bool GetPlayerFollowSpline()
    {
        return playerFollowSpline;
    }

    public float GetPlayerOffsetY()
    {
        return playerOffsetY;
    }

    public float GetPlayerZ()
    {
        return playerZ;
    }

    public int GetPlayerSplineId()
    {
        return playerSpline.id;
    }
}
