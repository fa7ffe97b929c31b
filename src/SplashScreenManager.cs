using UnityEngine;

/// <summary>
/// Survives scene loads so a return to the menu skips the logo.
/// </summary>
public class SplashScreenManager : MonoBehaviour
{
    static SplashScreenManager instance;

    public static SplashScreenManager Instance
    {
        get { return instance; }
    }

    public bool splashShown;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }
}
