using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the game in a test as the start does: a fresh engine, the start's scenes, saves in a
/// temporary folder, frames of 1/60 s and input given as a player gives it.
/// </summary>
static class Play
{
    public static string Fresh()
    {
        EngineLoop.Reset();
        Scenes.panels.Clear();
        AkSoundEngine.log.Clear();
        string dir = Directory.CreateTempSubdirectory("game").FullName;
        Application.persistentDataPath = dir;
        Scenes.RegisterAll();
        return dir;
    }

    public static void For(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) EngineLoop.Frame(1f / 60);
    }

    public static bool Until(Func<bool> done, float maxSeconds = 10)
    {
        for (int i = 0; i < maxSeconds * 60 && !done(); i++) EngineLoop.Frame(1f / 60);
        return done();
    }

    public static void Tap(KeyCode key)
    {
        Input.PressKey(key);
        For(0.1f);
        Input.ReleaseKey(key);
        For(0.05f);
    }

    public static void Click(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>From the menu, New Game, until chapter 1's dynamic scene plays.</summary>
    public static void NewGame()
    {
        SceneManager.LoadScene(0);
        Until(() => GameObject.Find("New Game") != null && EventSystemReady(), 15);
        Click("New Game");
        Until(() => GameSceneManager.instance != null && SceneManager.GetActiveScene().buildIndex == 7, 15);
        For(0.5f);
    }

    static bool EventSystemReady()
    {
        return UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null;
    }
}
