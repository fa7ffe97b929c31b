// Stand-in for the Steam client: sign-in and achievements are a service not rebuilt here; this records what it is told and answers one fixed user id.
using System.Collections.Generic;
using UnityEngine;

public class SteamworksManager : MonoBehaviour
{
    public static SteamworksManager instance;

    public ulong userID = 1;
    public List<string> achievements = new List<string>();
    public List<(int id, int chapter)> collectibles = new List<(int id, int chapter)>();
    public List<int> crystals = new List<int>();

    private void Awake()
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

    public ulong GetUserID()
    {
        return userID;
    }

    public void SetAchievement(string name)
    {
        achievements.Add(name);
    }

    public void GetCollectible(int id, int chapter)
    {
        collectibles.Add((id, chapter));
    }

    public void GetCrystal(int id)
    {
        crystals.Add(id);
    }
}
