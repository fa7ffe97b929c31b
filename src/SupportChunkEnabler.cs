using UnityEngine;

/// <summary>
/// RequireComponent guarantees the FracturedChunk that Start caches.
/// </summary>
[RequireComponent(typeof(FracturedChunk))]
public class SupportChunkEnabler : MonoBehaviour
{
    FracturedChunk chunk;
    // Start is called before the first frame update
    void Start()
    {
        chunk = GetComponent<FracturedChunk>();
    }

    public void SetSupportChunk(bool b)
    {
        chunk.IsSupportChunk = b;
    }
}
