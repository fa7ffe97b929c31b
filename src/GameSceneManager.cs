/*
 * Runs the active gameplay scene as a single per-scene instance. On Awake it collects the scene's
 * save-aware objects and camera splines, then restores the player's checkpoint: camera state,
 * feature flags, the saved state of each dynamic object, rebuilt barricades and the visible rooms.
 * SetCurrentCheckpoint goes the other way and writes all of that back into a CheckpointData for
 * GameManager to save. Update drives the pause menu and its sub-overlays from the "Menu" button
 * and window focus. Scene changes, returning to the menu and restarting unload sound banks and
 * cancel scene timers before handing off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/* Main manager for active scene
 * 
 */
public class GameSceneManager : MonoBehaviour {

    /// <summary>
    /// Saved to and restored from the checkpoint along with magicalFormMaxDistance.
    /// </summary>
    public bool magicalFormActive;
    public float magicalFormMaxDistance;

    /// <summary>
    /// When true, barricade positions and prefab IDs are stored with the checkpoint and rebuilt
    /// from it.
    /// </summary>
    public bool barricadeActive;
    public bool isTestingMode;
    /// <summary>
    /// Barricades currently in the scene. At most the first three are written into a checkpoint.
    /// </summary>
    [HideInInspector]
    public List<GameObject> activeBarricadeList;
    /// <summary>
    /// Sorted by Barricade.size in Awake. A saved Barricade.ID is later used directly as an index
    /// into this array.
    /// </summary>
    public GameObject[] barricadePrefabs;

    [HideInInspector]
    public bool magicalFormAxisInUse;

    [HideInInspector]
    public bool isPlayerDead;

    public bool musicActive;

    public Vector3 currentCheckpoint;
    public bool facingLeft;

    public string GroundSoundMaterial;

    public List<GameObject> roomList = new List<GameObject>();
    //containts the rooms activated by the player as a binary
    int playerActivatedRoom;
    //contains the rooms that are active
    public int activeRooms = 3;
    /// <summary>
    /// Rebuilt on every GetNameString call.
    /// </summary>
    List<string> nameString;

    /// <summary>
    /// Set from outside through SetActivePlayerController. It is independent of the two public
    /// controller fields below.
    /// </summary>
    PlayerControllerv1 activePlayerController;
    public PlayerControllerv1 playerController;
    public PlayerControllerv1 magicalController;

    /// <summary>
    /// Kept sorted by ascending id so that it can be matched against saved data in a single pass.
    /// </summary>
    List<DynamicSave> dynamicObjects;
    /// <summary>
    /// Deep copies of the loaded save data, or the snapshot last taken in SetCurrentCheckpoint.
    /// </summary>
    List<DynamicSaveData> dynamicSaveDataList;

    List<CameraSpline> cameraSplineList;
    /// <summary>
    /// Singleton reference. A second manager destroys itself in Awake.
    /// </summary>
    public static GameSceneManager instance = null;

    [HideInInspector]
    public bool isGamePaused;
    public GameObject inGameOverlay;
    public GameObject optionsOverlay;
    public GameObject popup;
    public GameObject defaultMenuItem;
    public GameObject credits;
    public GameObject controlsOverlay;
    public GameObject loadingSprite;

    //The device the player is using to control
    public enum InputType { controller, keyboard};
    public enum GameScene { EndGame = 6 };
    InputType inputType = InputType.keyboard;

    /// <summary>
    /// Updated by OnApplicationFocus. While it is false, Update forces the pause menu open.
    /// </summary>
    private bool applicationFocus = true;

    //makes sure it is the only instance in scene
    private void Awake()
    {
        // The first manager claims the singleton. Any later one destroys its own GameObject and
        // returns before touching scene state.
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // The order matters: ReadCheckpointData needs the barricade list, the sorted prefabs, the
        // sorted dynamic objects and the spline list to be ready.
        activeBarricadeList = new List<GameObject>();
        SortBarricadePrefabs();
        FindDynamicObjects();
        FindCameraSplines();


        ReadCheckpointData();
       
    }

    //sorts the barricade prefabs by asceding size, so that we can easily match a barricade id with a prefab
    private void SortBarricadePrefabs()
    {
        // This is an adjacent-swap sort. Each pass moves element i+1 left past larger sizes.
        // Example with sizes [3,1,2]: i=0 swaps to [1,3,2]; i=1 swaps to [1,2,3], then 1>2 is
        // false. An array of length 0 or 1 skips the loop.
        for (int i = 0; i < barricadePrefabs.Length - 1; ++i)
        {
            for (int j = i + 1; j > 0; --j)
            {
                if (barricadePrefabs[j - 1].GetComponent<Barricade>().size > barricadePrefabs[j].GetComponent<Barricade>().size)
                {
                    GameObject temp = barricadePrefabs[j - 1];
                    barricadePrefabs[j - 1] = barricadePrefabs[j];
                    barricadePrefabs[j] = temp;
                }
            }
        }
    }

    //reads the checkpoint data that was declared when loading the last checkpoint
    private void ReadCheckpointData()
    {
        // Whether or not a checkpoint applies, the room activation at the end of this method still
        // runs.
        if(instance != null)
        {
            CheckpointData cpData = GameManager.Instance.GetLoadedCheckpoint();
            if(cpData != null)
            {
                // Only a checkpoint recorded in this same build index is applied. Otherwise the
                // Inspector defaults stay in place.
                if (cpData.currentScene == gameObject.scene.buildIndex)
                {
                    // Parsed as (Steam available and user IDs match) or Steam unavailable. Without
                    // Steam, a checkpoint from any user is accepted.
                    if (GameManager.Instance.steamAvailable && cpData.userID == SteamworksManager.instance.GetUserID() || !GameManager.Instance.steamAvailable)
                    {
                        currentCheckpoint = new Vector3(cpData.teleportPointX, cpData.teleportPointY, cpData.teleportPointZ);

                        // If no spline has the saved id (SetCurrentCheckpoint stores 0 when the
                        // player isn't following one), this is null.
                        CameraSpline spline = FindCameraSplineWithId(cpData.playerSplineId);
                        CameraManager.instance.LoadPlayerData(cpData.playerOffsetY, cpData.playerZ, cpData.playerFollowSpline, spline);

                        facingLeft = cpData.isFacingLeft;
                        musicActive = cpData.musicActive;
                        barricadeActive = cpData.barricadeActive;

                        magicalFormActive = cpData.magicalFormActive;
                        magicalFormMaxDistance = cpData.magicalFormMaxDistance;

                        activeRooms = cpData.activeRooms;

                        // Each entry is cloned, so later edits by dynamic objects don't reach
                        // GameManager's loaded list.
                        List<DynamicSaveData> tempList = GameManager.Instance.GetLoadedDynamicSaveData();
                        dynamicSaveDataList = new List<DynamicSaveData>();
                        if (tempList != null) {
                            for (int i = 0; i < tempList.Count; ++i)
                            {
                                dynamicSaveDataList.Add(tempList[i].Clone() as DynamicSaveData); //makes a deep copy
                            }

                            // This merge walk assumes both lists are in ascending id order. The
                            // save list is built by iterating dynamicObjects in sorted order.
                            // Example: data ids [2,5] and object ids [1,2,7]. Comparing 2 with 1
                            // gives >0, so iObj advances. 2 with 2 loads the data. 5 with 7 gives
                            // <0 and ends the data. Objects 1 and 7 keep their scene state.
                            int iData = 0;
                            int iObj = 0;
                            while (iData < dynamicSaveDataList.Count && iObj < dynamicObjects.Count) {
                                int comp = dynamicSaveDataList[iData].id.CompareTo(dynamicObjects[iObj].id);

                                if (comp == 0)
                                {
                                    dynamicObjects[iObj].LoadData(dynamicSaveDataList[iData]);
                                    ++iData;
                                    ++iObj;
                                }
                                else if (comp > 0)
                                {
                                    ++iObj;
                                }
                                else if (comp < 0)
                                {
                                    ++iData;
                                }

                            }
                        }

                        // Each of the three saved slots is skipped when its prefab index is -1.
                        // The prefab index is the saved Barricade.ID.
                        if (barricadeActive)
                        {
                            if (cpData.firstPrefabIndex != -1)
                            {
                                // GoToLoop is called before the position is set. The Z coordinate
                                // is always 0, since only X and Y are saved.
                                GameObject go = Instantiate(barricadePrefabs[cpData.firstPrefabIndex]);
                                Barricade bar = go.GetComponent<Barricade>();
                                bar.GoToLoop();
                                go.transform.position = new Vector3(cpData.firstBarX, cpData.firstBarY, 0);

                                activeBarricadeList.Add(go);

                                //makes sure we actually search for the floor, not a wall
                                int mask = ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera);
                                RaycastHit hit;
                                // Casts 1.6 units straight down, ignoring triggers and the
                                // MagicalForm and Camera layers. Whatever it hits becomes the
                                // parent, so the barricade moves with it. On a miss the barricade
                                // stays at the scene root.
                                bool hasHit = Physics.Raycast(go.transform.position, Vector3.down, out hit, 1.6f, mask, QueryTriggerInteraction.Ignore);
                                if (hasHit)
                                {
                                    go.transform.parent = hit.collider.gameObject.transform;
                                }

                            }

                            if (cpData.secondPrefabIndex != -1)
                            {
                                GameObject go = Instantiate(barricadePrefabs[cpData.secondPrefabIndex]);
                                Barricade bar = go.GetComponent<Barricade>();
                                bar.GoToLoop();
                                go.transform.position = new Vector3(cpData.secondBarX, cpData.secondBarY, 0);

                                activeBarricadeList.Add(go);

                                //makes sure we actually search for the floor, not a wall
                                int mask = ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera);
                                RaycastHit hit;
                                bool hasHit = Physics.Raycast(go.transform.position, Vector3.down, out hit, 1.6f, mask, QueryTriggerInteraction.Ignore);
                                if (hasHit)
                                {
                                    go.transform.parent = hit.collider.gameObject.transform;
                                }
                            }


                            if (cpData.thirdPrefabIndex != -1)
                            {
                                GameObject go = Instantiate(barricadePrefabs[cpData.thirdPrefabIndex]);
                                Barricade bar = go.GetComponent<Barricade>();
                                bar.GoToLoop();
                                go.transform.position = new Vector3(cpData.thirdBarX, cpData.thirdBarY, 0);

                                activeBarricadeList.Add(go);

                                //makes sure we actually search for the floor, not a wall
                                int mask = ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera);
                                RaycastHit hit;
                                bool hasHit = Physics.Raycast(go.transform.position, Vector3.down, out hit, 1.6f, mask, QueryTriggerInteraction.Ignore);
                                if (hasHit)
                                {
                                    go.transform.parent = hit.collider.gameObject.transform;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Forced so the rooms are applied even when the restored value equals the default of 3
        // (bits 0 and 1 set, so rooms 0 and 1). The static manager gets the same mask.
        SetActiveRooms(activeRooms, false, true);
        StaticSceneManager.instance.SetActiveRooms(activeRooms, false, true);
    }

    //gets all the dynamic object, does a shallow copy and sorts it
    void FindDynamicObjects()
    {
        // Unity's FindObjectsOfType returns only active objects. This runs before
        // ReadCheckpointData toggles rooms, so anything active at this point is collected even if
        // its room is turned off later.
        dynamicObjects = new List<DynamicSave>(FindObjectsOfType<DynamicSave>());

        dynamicObjects.Sort(delegate (DynamicSave p1, DynamicSave p2){
            return p1.id.CompareTo(p2.id);
        });
    }

    void FindCameraSplines()
    {
        cameraSplineList =  new List<CameraSpline>(FindObjectsOfType<CameraSpline>());
    }

    /// <summary>
    /// Linear search. Returns the first spline with a matching id, or null.
    /// </summary>
    CameraSpline FindCameraSplineWithId(int id)
    {
        for(int i = 0; i < cameraSplineList.Count; ++i)
        {
            if(cameraSplineList[i].id == id)
            {
                return cameraSplineList[i];
            }
        }

        return null;
    }

    // Use this for initialization
    void Start () {
        // The cursor stays hidden during play. InGameMenu shows it again.
        Cursor.visible = false;

        // Adds an iTween camera fade and fades in from it with amount 1 over time 1.
        iTween.CameraFadeAdd();
        iTween.CameraFadeFrom(1, 1);
    }

    // Update is called once per frame
    void Update () {
        // Only allow pause if the game has focus. This means that you can't pause if your focus is on another window
        if (applicationFocus)
        {
            // The branches are checked in order. A sub-overlay (controls or options) returns to
            // the main pause overlay, an open pause overlay closes, and otherwise the game pauses.
            // The button is ignored while the popup or the credits are showing.
            if (Input.GetButtonDown("Menu"))
            {
                if (!popup.activeInHierarchy && (credits == null || !credits.activeInHierarchy))
                {
                    if (controlsOverlay.activeInHierarchy)
                    {
                        inGameOverlay.SetActive(true);
                        if (defaultMenuItem != null)
                            EventSystem.current.SetSelectedGameObject(defaultMenuItem);
                        controlsOverlay.SetActive(false);
                    }
                    else if (optionsOverlay.activeInHierarchy)
                    {
                        // if option active return to ingame menu
                        OptionsManager.instance.RevertChanges();
                        // Options are reverted first, so leaving through the Menu button discards
                        // unsaved changes.
                        inGameOverlay.SetActive(true);
                        if (defaultMenuItem != null)
                            EventSystem.current.SetSelectedGameObject(defaultMenuItem);
                        optionsOverlay.SetActive(false);
                    }
                    else if (inGameOverlay.activeInHierarchy)
                    {
                        InGameMenuClose();
                    }
                    else
                    {
                        InGameMenu();
                    }
                }
            }

            //This checks to see if the user is using keyboard or controller and updates the UI to show the proper buttons.
            if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.01f)
            {
                // Vertical movement while an arrow key is held counts as keyboard. Any other
                // source of movement on the axis counts as controller. TutorialManager is told on
                // every frame with movement, not only when the device changes.
                if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.UpArrow))
                {
                    SetActiveInputDevice(InputType.keyboard);
                }
                else
                {
                    SetActiveInputDevice(InputType.controller);
                }
            }
        }
        else if (!inGameOverlay.activeInHierarchy)
        {
            // Runs every unfocused frame until the overlay is active, so losing focus always ends
            // with the game paused.
            InGameMenu();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        applicationFocus = hasFocus;
    }

    public void ChangeScene(int scene)
    {
        // Scene timers are cancelled before banks are unloaded and chapter music is stopped for
        // chapters 1 to 4. Stop events are posted on StaticSceneManager's object rather than this
        // one.
        TimeManager.instance.CancelSceneTimers();

        // Unload banks, quick hotfix
        AkBankManager.UnloadBank("Ambient");
        AkBankManager.UnloadBank("Environment");
        AkBankManager.UnloadBank("Character");
        for (int i = 1; i <= 4; i++)
        {
            AkBankManager.UnloadBank("Dialogue_Chapter"+i);
            AkSoundEngine.PostEvent("Stop_Chapter"+i+"Musics", StaticSceneManager.instance.gameObject);
        }

        GameManager.Instance.ChangeScene(scene);
    }

    public void InGameMenu()
    {
        // Pausing freezes time-scaled updates through timeScale 0. It also pauses all audio and
        // each of the four dialogue mixers, and hides any active dialogue. InGameMenuClose
        // reverses each step.
        AkSoundEngine.PostEvent("PauseAll", this.gameObject);

        Cursor.visible = true;
        Time.timeScale = 0;

        //stop dialogue display
        if(DialogueManager.instance.isDialogueActive)
        {
            DialogueManager.instance.HideDialogue();
        }

        isGamePaused = true;
        inGameOverlay.SetActive(true);

        for (int i = 1; i <= 4; i++)
        {
            AkSoundEngine.PostEvent("Pause_DialogueMixer" + i, this.gameObject);
        }
        
        if (defaultMenuItem != null)
            EventSystem.current.SetSelectedGameObject(defaultMenuItem);
    }

    public void InGameMenuClose()
    {
        AkSoundEngine.PostEvent("ResumeAll", this.gameObject);

        Cursor.visible = false;
        Time.timeScale = 1;

        //resume dialogue
        if(DialogueManager.instance.isDialogueActive)
        {
            DialogueManager.instance.RevealDialogue();
        }

        isGamePaused = false;
        inGameOverlay.SetActive(false);

        for (int i = 1; i <= 4; i++)
        {
            AkSoundEngine.PostEvent("Resume_DialogueMixer" + i, this.gameObject);
        }
        // Clears UI selection, so navigation input doesn't keep driving a hidden menu.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ReturnToMenu()
    {
        // Time.timeScale is global and is not reset by loading a scene, so it is restored to 1
        // here in case the game was paused.
        Time.timeScale = 1;
        // Unload banks, quick hotfix
        AkBankManager.UnloadBank("Ambient");
        AkBankManager.UnloadBank("Environment");
        AkBankManager.UnloadBank("Character");
        for (int i = 1; i <= 4; i++)
        {
            AkBankManager.UnloadBank("Dialogue_Chapter"+i);
            AkSoundEngine.PostEvent("Stop_Chapter"+i+"Musics", StaticSceneManager.instance.gameObject);
        }
        TimeManager.instance.CancelSceneTimers();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Barricades are destroyed before the reload. The rest mirrors ReturnToMenu, but the current
    /// scene is reloaded through StaticSceneManager.
    /// </summary>
    public void RestartFromCheckpoint()
    {
        DestroyAllBarricades();

        Time.timeScale = 1;
        // Unload banks, quick hotfix
        AkBankManager.UnloadBank("Ambient");
        AkBankManager.UnloadBank("Environment");
        AkBankManager.UnloadBank("Character");
        for (int i = 1; i <= 4; i++)
        {
            AkBankManager.UnloadBank("Dialogue_Chapter"+i);
            AkSoundEngine.PostEvent("Stop_Chapter"+i+"Musics", StaticSceneManager.instance.gameObject);
        }
        TimeManager.instance.CancelSceneTimers();
        StaticSceneManager.instance.ReloadScene();
    }

    /*Barricade*/
    public void DestroyAllBarricades()
    {
        // Walks from the end, so the loop stays valid even if ForceDestroy removes the entry from
        // activeBarricadeList.
        for(int i = activeBarricadeList.Count - 1; i >= 0; --i)
        {
            activeBarricadeList[i].GetComponent<Barricade>().ForceDestroy();
        }
    }


    //sets the current checkpoint to your location, saves as well
    public void SetCurrentCheckpoint(CheckpointData cp, List<DynamicSave> dontSaveList)
    {
        // Shows the loading sprite, and a TimeManager timer of 2 hides it again through the
        // callback.
        loadingSprite.SetActive(true);
        TimeManager.instance.StartTimer(2, delegate(){loadingSprite.SetActive(false);}, false);

        // A fresh snapshot is taken, skipping every object in dontSaveList. Because dynamicObjects
        // is sorted, the result stays in ascending id order, which the merge in ReadCheckpointData
        // relies on.
        dynamicSaveDataList = new List<DynamicSaveData>();
        for (int i = 0; i < dynamicObjects.Count; ++i)
        {
            if (!dontSaveList.Contains(dynamicObjects[i]))
            {
                dynamicSaveDataList.Add(dynamicObjects[i].GetSaveData());
            }
        }

        currentCheckpoint = new Vector3(cp.teleportPointX, cp.teleportPointY, cp.teleportPointZ);
        facingLeft = cp.isFacingLeft;

        // Camera follow state is read from CameraManager. When the player isn't following a
        // spline, id 0 is stored.
        cp.playerFollowSpline = CameraManager.instance.GetPlayerFollowSpline();
        cp.playerOffsetY = CameraManager.instance.GetPlayerOffsetY();
        cp.playerZ = CameraManager.instance.GetPlayerZ();
        if (cp.playerFollowSpline)
            cp.playerSplineId = CameraManager.instance.GetPlayerSplineId();
        else
            cp.playerSplineId = 0;

        cp.barricadeActive = barricadeActive;
        cp.musicActive = musicActive;

        cp.magicalFormActive = magicalFormActive;
        cp.magicalFormMaxDistance = magicalFormMaxDistance;

        // The user ID is only written when Steam is available. ReadCheckpointData checks it under
        // the same condition.
        if (GameManager.Instance.steamAvailable)
        {
            cp.userID = SteamworksManager.instance.GetUserID();
        }

        // Uses the active scene's build index. ReadCheckpointData compares it with this object's
        // own scene.
        cp.currentScene = SceneManager.GetActiveScene().buildIndex;

        cp.activeRooms = activeRooms;

        if (barricadeActive)
        {
            // Unused slots get prefab index -1, which ReadCheckpointData skips. With zero
            // barricades or more than three, no barricade fields are written and cp keeps the
            // values it arrived with. Only the first three barricades can be recorded.
            switch (activeBarricadeList.Count)
            {
                case 0:
                    //do nothing
                    break;
                case 1:
                    cp.firstBarX = activeBarricadeList[0].transform.position.x;
                    cp.firstBarY = activeBarricadeList[0].transform.position.y;
                    cp.firstPrefabIndex = activeBarricadeList[0].GetComponent<Barricade>().ID;

                    cp.secondPrefabIndex = -1;
                    cp.thirdPrefabIndex = -1;
                    break;
                case 2:
                    cp.firstBarX = activeBarricadeList[0].transform.position.x;
                    cp.firstBarY = activeBarricadeList[0].transform.position.y;
                    cp.firstPrefabIndex = activeBarricadeList[0].GetComponent<Barricade>().ID;

                    cp.secondBarX = activeBarricadeList[1].transform.position.x;
                    cp.secondBarY = activeBarricadeList[1].transform.position.y;
                    cp.secondPrefabIndex = activeBarricadeList[1].GetComponent<Barricade>().ID;

                    cp.thirdPrefabIndex = -1;
                    break;
                case 3:
                    cp.firstBarX = activeBarricadeList[0].transform.position.x;
                    cp.firstBarY = activeBarricadeList[0].transform.position.y;
                    cp.firstPrefabIndex = activeBarricadeList[0].GetComponent<Barricade>().ID;

                    cp.secondBarX = activeBarricadeList[1].transform.position.x;
                    cp.secondBarY = activeBarricadeList[1].transform.position.y;
                    cp.secondPrefabIndex = activeBarricadeList[1].GetComponent<Barricade>().ID;

                    cp.thirdBarX = activeBarricadeList[2].transform.position.x;
                    cp.thirdBarY = activeBarricadeList[2].transform.position.y;
                    cp.thirdPrefabIndex = activeBarricadeList[2].GetComponent<Barricade>().ID;
                    break;
                default:
                    break;
            }
        }

        // GameManager receives the checkpoint together with the dynamic snapshot list.
        GameManager.Instance.SaveCheckpointData(cp, dynamicSaveDataList);
    }

    public Vector3 GetCurrentCheckpoint()
    {
        return currentCheckpoint;
    }

    public bool GetFacing()
    {
        return facingLeft;
    } 

    public void SetActivePlayerController(PlayerControllerv1 player)
    {
        activePlayerController = player;
    }

    public PlayerControllerv1 GetActivePlayerController()
    {
        return activePlayerController;
    }

    public void SetActiveInputDevice(InputType type)
    {
        inputType = type;
        // TutorialManager is notified on every call, even when the type doesn't change.
        TutorialManager.instance.ChangeAnimation(inputType);
    }

    public InputType GetActiveInputDevice()
    {
        return inputType;
    }

    public void SetMagicalFormActive(bool b)
    {
        magicalFormActive = b;
    }

    public void SetMagicalFormMaxDistance(float f)
    {
        magicalFormMaxDistance = f;
    }

    public void SetBarricadeActive(bool b)
    {
        barricadeActive = b;
    }

    public void SetMusicActive(bool b)
    {
        musicActive = b;
    }

    //enables and disables the game rooms
    public void SetActiveRooms(int ar, bool isMagical, bool force = false)
    {
        //prevents unecessary checks, but still allows to update active rooms when loading
        if (activeRooms == ar && !force) { return; }
        //saves the new active rooms
        activeRooms = ar;
        //if the player is in the magical room
        if (isMagical)
        {   //activates the full to prepare for previsualization
            // In magical form rooms are only switched on, never off, and playerActivatedRoom is
            // left unchanged, so ResetActiveRooms can later restore the physical-form layout.
            for (int i = 0; i < roomList.Count; ++i)
            {
                if (roomList[i] != null)
                    if ((activeRooms & (1 << i)) != 0) { roomList[i].SetActive(true); }
            }
            //if the player is in a physical form
        }
        else
        {
            //activates the rooms according to the desired rooms
            for (int i = 0; i < roomList.Count; ++i)
            {
                if (roomList[i] != null)
                    if ((activeRooms & (1 << i)) != 0) { roomList[i].SetActive(true); } else { roomList[i].SetActive(false); }
            }
            // Remembers the last mask applied in physical form for ResetActiveRooms.
            playerActivatedRoom = activeRooms;
        }
    }

    //enables and disables the game rooms according to the last rooms visited by the player
    public void ResetActiveRooms()
    {
        // Forced, so the rooms are rewritten even though activeRooms may already equal
        // playerActivatedRoom. StaticSceneManager resets its own rooms as well.
        SetActiveRooms(playerActivatedRoom, false, true);
        StaticSceneManager.instance.ResetActiveRooms();
    }

    //gets the names of the scene's rooms as an array
    public string[] GetNameString()
    {
        //if no rooms are set
        if (roomList.Count == 0){ return new string[0]; }
        //creates a list of strings
        nameString = new List<string>();
        //iterates the list of rooms
        for (int i = 0; i < roomList.Count; ++i)
        {
            //if we are not trying to get data from an unasigned variable
            if (roomList[i] != null)
            {
                //adds the name to the list
                nameString.Add(roomList[i].name);
                //if we are trying to get data from an unasigned variable
            }
            else
            {
                //sets a representation of an empty room's name
                nameString.Add(string.Empty);
            }
        }
        //returns an array
        return nameString.ToArray();
    }
}
