/*
 * Keeps one shared instance that loads the dynamic scene additively on start and reloads it on
 * request. It also switches room objects on and off from a bitmask. Each load subscribes
 * SceneLoaded, which then makes the dynamic scene active, turns off the static camera and hides
 * the loading visuals. ResetActiveRooms restores the last mask that was set outside magical mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StaticSceneManager : MonoBehaviour
{
    public static StaticSceneManager instance = null;

    public List<GameObject> roomList;
    public int activeRooms = 3; //hard-coded to 3 = 0011 = rooms 0 and 1 are active
    public int dynamicScene;
    private int playerActivatedRoom;

    public GameObject loadingSprite;
    public StaticPanel loadingPanel;
    public Camera staticCamera;
    private AsyncOperation asyncUnload;
    private AsyncOperation asyncLoad;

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
    }

    private void Start()
    {
        SceneManager.sceneLoaded += SceneLoaded;
        SceneManager.LoadSceneAsync(dynamicScene, LoadSceneMode.Additive);
    }

    public void SetActiveRooms(int ar, bool isMagical, bool force = false)
    {
        if (activeRooms == ar && !force)
        {
            return;
        }

        activeRooms = ar;

        if (isMagical)
        {
            // Magical mode only switches on rooms whose bit is set and leaves the others as they
            // are. Bit i maps to roomList[i], so mask 5 (0101) turns on rooms 0 and 2. This branch
            // does not update playerActivatedRoom.
            for (int i = 0; i < roomList.Count; ++i)
            {
                if(roomList[i] != null)
                {
                    if ((ar & (1 << i)) != 0)
                    {
                            roomList[i].SetActive(true);
                    }
                }
            }
        }
        else
        {
            // Every listed room is set to match its bit, so mask 5 leaves only rooms 0 and 2
            // active. The mask is then recorded for ResetActiveRooms.
            for (int i = 0; i < roomList.Count; ++i)
            {
                if (roomList[i] != null)
                {
                    if ((ar & (1 << i)) != 0)
                    {
                           roomList[i].SetActive(true);
                    }
                    else
                    {
                            roomList[i].SetActive(false);
                    }
                }
            }

            playerActivatedRoom = activeRooms;
        }
    }

    public void ResetActiveRooms()
    {
        // force applies the mask even when activeRooms already equals it, restoring the exact
        // on/off state after magical changes.
        SetActiveRooms(playerActivatedRoom, false, true);
    }

    public void ReloadScene()
    {
        staticCamera.enabled = true;
        loadingSprite.SetActive(true);
        
        // The unload and reload wait 0.1 s after the loading sprite is shown. SceneLoaded must be
        // subscribed again because it removed itself after the previous load.
        TimeManager.instance.StartTimer(0.1f, delegate 
        {
            SceneManager.UnloadScene(dynamicScene);
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.LoadSceneAsync(dynamicScene, LoadSceneMode.Additive);
        }, 
        false);
    }

    private void SceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // Unsubscribing first makes this handler run once per load.
        SceneManager.sceneLoaded -= SceneLoaded;
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(dynamicScene));
        staticCamera.enabled = false;
        loadingPanel.StartFadeOut(0.5f);
        loadingSprite.SetActive(false);
    }
}
