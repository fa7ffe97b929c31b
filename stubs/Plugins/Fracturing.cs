// Stand-in for the mesh fracturing plugin: an object made of pre-cut chunks that Explode sets free.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    /// <summary>
    /// Frees every chunk under this object except support chunks: each is unparented, given a
    /// non-kinematic Rigidbody and pushed away from the position with the force.
    /// </summary>
    public void Explode(Vector3 position, float force)
    {
        foreach (FracturedChunk chunk in GetComponentsInChildren<FracturedChunk>())
        {
            if (chunk.IsSupportChunk) continue;
            chunk.transform.SetParent(null);
            Rigidbody body = chunk.GetComponent<Rigidbody>();
            if (body == null) body = chunk.gameObject.AddComponent<Rigidbody>();
            body.isKinematic = false;
            body.AddForce((chunk.transform.position - position).normalized * force);
        }
    }
}

public class FracturedChunk : MonoBehaviour
{
    /// <summary>
    /// Support chunks stay in place when the object explodes.
    /// </summary>
    public bool IsSupportChunk;
}
