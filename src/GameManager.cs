using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    static GameManager instance;

    public static GameManager Instance
    {
        get { return instance; }
    }

    public bool useSimpleDebugCamera = false;
    CheckpointData checkpoint;
    ExtrasData extras = new ExtrasData();
    [HideInInspector, SerializeField] List<DynamicSaveData> dynamicSaveData;
    string checkpointSavePath, dynamicObjectSavePath, extrasSavePath;
    int targetScene = 0;
    public bool gameSavesEnabled = true;

    public bool steamAvailable = true;

    public int frameRateLock= 60;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Only the first GameManager survives; any later copy, such as one placed in another
            // scene, removes itself.
            Destroy(gameObject);
            return;
        }

        // These paths are assigned only on the first instance, so a duplicate returns before
        // touching them and LoadCheckpointData below always runs after they are set.
        checkpointSavePath = Application.persistentDataPath + "/cpd.macrotis";
        dynamicObjectSavePath = Application.persistentDataPath + "/dosd.macrotis";
        extrasSavePath = Application.persistentDataPath + "/esp.macrotis";

        LoadCheckpointData();
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = frameRateLock;
    }

    // Quit game
    public void Quit()
    {
        Application.Quit();
    }

    // Starts game, with the intro cutscene by default
    public void NewGame(int scene = 2)
    {
        // This clears only the in-memory state, so the next level starts without a checkpoint. The
        // save files on disk stay until overwritten.
        checkpoint = null;
        dynamicSaveData = null;
        CollectibleManager.instance.ShowAllCollectibles();
        StartGame(scene);
    }

    // If the player has saved, starts the level they were last on.
    public void ContinueGame()
    {
        // Scenes 7 to 10 resume at scenes 2 to 5, so a save made in scene 8 restarts scene 3. Any
        // other saved scene starts at 2.
        switch(checkpoint.currentScene){
            case 7:
                StartGame(2);
                break;
            case 8:
                StartGame(3);
                break;
            case 9:
                StartGame(4);
                break;
            case 10:
                StartGame(5);
                break;
            default:
                StartGame(2);
                break;
        }
        
    }

    // Starts the game from a level.
    void StartGame(int scene = 2)
    {
        // Turning off the EventSystem stops further menu clicks from starting a second transition
        // during the fade.
        EventSystem.current.enabled = false;
        ChangeScene(scene);
    }

    // If one exists, loads checkpoint data (if there is one, as it is nullable) so the player can be put at that checkpoint when loading a level
    public CheckpointData GetLoadedCheckpoint()
    {
        return checkpoint;
    }

    // If one exists, loads dynamic object data (if there is one, as it is nullable) so the player can be put at that checkpoint when loading a level
    public List<DynamicSaveData> GetLoadedDynamicSaveData()
    {
        return dynamicSaveData;
    }

    // Data is serializable, so it can be loaded in between builds (if it's put in persistentdatapath)
    public void LoadCheckpointData()
    {
        if (!gameSavesEnabled)
            return;
        
        // A missing checkpoint or dynamic file leaves the current value in memory, but a missing
        // extras file resets extras to defaults.
        if (File.Exists(checkpointSavePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(checkpointSavePath, FileMode.Open);
            checkpoint = (CheckpointData)formatter.Deserialize(file);
            file.Close();
        }

        if (File.Exists(dynamicObjectSavePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(dynamicObjectSavePath, FileMode.Open);
            dynamicSaveData = (List<DynamicSaveData>)formatter.Deserialize(file);
            file.Close();
        }

        if (File.Exists(extrasSavePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(extrasSavePath, FileMode.Open);
            extras = (ExtrasData)formatter.Deserialize(file);
            file.Close();
        }
        else
            extras = new ExtrasData();
    }

    // When a player touches a checkpoint, this is called
    public void SaveCheckpointData(CheckpointData cpd, List<DynamicSaveData> dsd)
    {
        if (!gameSavesEnabled)
            return;

        // Checkpoint data
        checkpoint = cpd;
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream file = File.Create(checkpointSavePath);
        formatter.Serialize(file, cpd);
        file.Close();

        // Make a deep copy of things to avoid weird tempering
        dynamicSaveData = new List<DynamicSaveData>();
        for(int i = 0; i < dsd.Count; i++)
        {
            dynamicSaveData.Add(dsd[i].Clone() as DynamicSaveData);
        }
        
        BinaryFormatter dssaver = new BinaryFormatter();
        FileStream dsfile = File.Create(dynamicObjectSavePath);
        dssaver.Serialize(dsfile, dsd);
        dsfile.Close();
    }

    public int GetTargetScene()
    {
        return targetScene;
    }

    public void SetTargetScene(int sceneIndex)
    {
        targetScene = sceneIndex;
    }

    public void SetMaxScene(int i)
    {
        // maxChapter only ever rises, yet the extras file is rewritten on every call.
        if (extras.maxChapter < i)
            extras.maxChapter = i;

        BinaryFormatter extraSaver = new BinaryFormatter();
        FileStream estream = File.Create(extrasSavePath);
        extraSaver.Serialize(estream, extras);
        estream.Close();
    }

    public int GetMaxScene()
    {
        return extras.maxChapter;
    }

    // Includes music stuff, and the view for the previous scene's camera, so the camera doesn't just pop some place for a few frames
    public void ChangeScene(int sceneIndex)
    {
        // targetScene holds the real destination while scene 1 loads first. The one-second timer
        // matches the one-second fade.
        targetScene = sceneIndex;
        iTween.CameraFadeAdd();
        iTween.CameraFadeTo(0.5f, 1f);
        TimeManager.instance.StartTimer(1f, () => {
            AkSoundEngine.StopAll();

            AkBankManager.UnloadBank("Music");

            SceneManager.LoadScene(1);
            TimeManager.instance.CancelSceneTimers();      
        }, true);
    }

    // For the Loading scene
    public void ForceSceneLoad()
    {
        Camera.main.enabled = true;
    }
}
