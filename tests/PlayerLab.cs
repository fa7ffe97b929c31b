using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Chapter 1 from a new game for PlayerMovementTests, ClimbAndPullPushTests, MagicalFormTests,
/// BarricadeTests and DeathAndCameraTests, with pieces built into its dynamic scene as it holds them.
/// </summary>
static class Lab
{
    public static PlayerControllerv1 Body { get { return GameSceneManager.instance.playerController; } }
    public static PlayerControllerv1 Form { get { return GameSceneManager.instance.magicalController; } }

    /// <summary>A new game; extra is built into chapter 1's dynamic scene each time it loads.</summary>
    public static PlayerControllerv1 NewGame(Action extra = null)
    {
        Play.Fresh();
        if (extra != null) EngineLoop.RegisterScene(7, "Chapter1Dynamic", () => { Scenes.Chapter1Dynamic(); extra(); });
        Play.NewGame();
        return Body;
    }

    public static void Hold(KeyCode key, float seconds)
    {
        Input.PressKey(key);
        Play.For(seconds);
        Input.ReleaseKey(key);
    }

    /// <summary>Holds the key until done, at most max seconds.</summary>
    public static bool HoldUntil(KeyCode key, Func<bool> done, float max = 3)
    {
        Input.PressKey(key);
        bool r = Play.Until(done, max);
        Input.ReleaseKey(key);
        return r;
    }

    /// <summary>Sets the body down at x on the ground it stands on.</summary>
    public static void Put(float x)
    {
        Body.transform.position = new Vector3(x, Body.transform.position.y, 0);
        Play.For(0.2f);
    }

    /// <summary>Walks from side of the block at blockX into it and takes hold of it.</summary>
    public static PlayerControllerv1 Grab(float blockX, float side)
    {
        PlayerControllerv1 p = Body;
        Put(blockX + side);
        Xunit.Assert.True(HoldUntil(side < 0 ? KeyCode.RightArrow : KeyCode.LeftArrow, p.IsOnBump, 2));
        Play.For(0.3f);
        Input.PressKey(KeyCode.LeftControl);
        Play.For(0.2f);
        Xunit.Assert.True(p.IsOnPullPushIdle());
        return p;
    }

    public static float X(string name)
    {
        return GameObject.Find(name).transform.position.x;
    }

    public static BoxCollider Solid(string name, float x, float y, float w, float h)
    {
        return Scenes.Box(name, null, x, y, w, h, LayerHelper.StaticEnvironment);
    }

    public static bool Posted(string soundEvent)
    {
        return AkSoundEngine.log.Any(l => l.StartsWith("PostEvent " + soundEvent + " on "));
    }

    public static string AnimState(PlayerControllerv1 p)
    {
        AnimatorStateInfo s = p.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
        return new[] { "Idle", "Jump", "Fall", "Land", "Bump", "LedgeHold", "LedgeClimb", "Death" }.FirstOrDefault(s.IsName);
    }
}
