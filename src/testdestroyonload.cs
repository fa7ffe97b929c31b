/*
 * Keeps one instance across scene loads: the first one stored in the static field survives, and
 * any later copy destroys its own GameObject.
 */
using UnityEngine;

public class testdestroyonload : MonoBehaviour
{
    public static testdestroyonload instance = null;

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
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
    }
}
