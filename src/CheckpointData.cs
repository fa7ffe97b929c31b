/*
 * A serializable record of one checkpoint. The constructor sets only the teleport point and the
 * facing direction. Every other field stays at its declared default until other code assigns it.
 */
using UnityEngine;

[System.Serializable]
public class CheckpointData
{
    public float teleportPointX;
    public float teleportPointY;
    public float teleportPointZ;
    public bool playerFollowSpline;
    public int playerSplineId;
    public float playerOffsetY = 5f;
    public float playerZ = -17f;

    public bool magicalFormActive;
    public float magicalFormMaxDistance;

    public bool barricadeActive;
    public bool musicActive;
    public ulong userID;
    public int currentScene;
    public int activeRooms;
    public bool isFacingLeft;

    public float firstBarX;
    public float firstBarY;
    public float secondBarX;
    public float secondBarY;
    public float thirdBarX;
    public float thirdBarY;

    public int firstPrefabIndex;
    public int secondPrefabIndex;
    public int thirdPrefabIndex;


    /// <summary>
    /// Copies the vector into three separate floats. All other fields keep their defaults, for
    /// example playerOffsetY 5 and playerZ -17.
    /// </summary>
    public CheckpointData(Vector3 tp, bool facingLeft)
    {
        teleportPointX = tp.x;
        teleportPointY = tp.y;
        teleportPointZ = tp.z;

        isFacingLeft = facingLeft;
    }
}
