using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger that saves a checkpoint at spawnPoint the first time the player's body enters it.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    public Transform spawnPoint;
    public bool facingLeft;
    public List<DynamicSave> dontSaveList = new List<DynamicSave>();
    private bool used;

    void OnTriggerEnter(Collider col)
    {
        if (used || !col.CompareTag(TagHelper.Player)) return;

        used = true;
        CheckpointData cp = new CheckpointData(spawnPoint.position, facingLeft);
        // -1 marks the barricade slots empty, as SetCurrentCheckpoint expects.
        cp.firstPrefabIndex = -1;
        cp.secondPrefabIndex = -1;
        cp.thirdPrefabIndex = -1;
        GameSceneManager.instance.SetCurrentCheckpoint(cp, dontSaveList);
    }
}
