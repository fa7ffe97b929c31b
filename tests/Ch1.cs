using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves through the menu and chapter 1 of the start's scenes as a player does.
/// </summary>
static class Ch1
{
    public static PlayerControllerv1 Player { get { return GameSceneManager.instance.playerController; } }

    public static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }

    public static GameObject UI(string path)
    {
        return GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1)).gameObject;
    }

    /// <summary>Holds right, jumping the rock on the way, until the body passes x, then lets go.</summary>
    public static void RunTo(float x)
    {
        Input.PressKey(KeyCode.RightArrow);
        Play.Until(() =>
        {
            float at = Player.transform.position.x;
            if (at > 7.3f && at < 8) Input.PressKey(KeyCode.Space);
            else Input.ReleaseKey(KeyCode.Space);
            return at >= x;
        });
        Input.ReleaseKey(KeyCode.RightArrow);
        Input.ReleaseKey(KeyCode.Space);
        Play.For(0.5f);
    }

    /// <summary>The menu's main panel once it shows, with an item selected.</summary>
    public static bool MenuShown()
    {
        return GameObject.Find("Continue") != null && Selected != null;
    }

    /// <summary>Pause, Main Menu, until the menu shows.</summary>
    public static void ToMenu()
    {
        Play.Tap(KeyCode.Escape);
        Play.Click("Main Menu");
        Play.Until(MenuShown);
    }

    /// <summary>Ends the program and starts it again on the same saves, until the menu shows.</summary>
    public static void Restart(string saves)
    {
        EngineLoop.Reset();
        Scenes.panels.Clear();
        Application.persistentDataPath = saves;
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);
        Play.Until(MenuShown);
    }

    /// <summary>Clicks a menu button that starts a chapter and plays until its dynamic scene runs.</summary>
    public static void Start(string button)
    {
        Play.Click(button);
        Play.Until(() => GameSceneManager.instance != null && SceneManager.GetActiveScene().buildIndex == 7, 15);
        Play.For(0.5f);
    }
}
