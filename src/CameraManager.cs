using UnityEngine;

/// <summary>
/// Keeps the main camera on the active player, playerOffsetY above it at depth playerZ, or on the
/// followed spline at the player's x. Checkpoints save and restore these values.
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

    // After the player has moved this frame.
    private void LateUpdate()
    {
        Vector3 player = GameSceneManager.instance.GetActivePlayerController().transform.position;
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
