/*
 * Keeps one shared record of which collectibles the player has picked up and unlocked, stored as
 * XML in the persistent data folder. Awake sets the singleton and loads the saved list, and Start
 * turns the per-chapter counts into running id bounds. Collect records a pickup, reports it with
 * its chapter to the Steamworks manager and saves right away. Other code asks isVisible and
 * isUnlocked per id, and chooses an entry from the collectibles list for display through
 * SetSelectedCollectible and GetSelectedCollectible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class CollectibleManager : MonoBehaviour
{
	public static CollectibleManager instance = null;
	private string collectibleSavePath;
    public Sprite lockedThumbnail;

    [SerializeField]
    public List<CollectibleData> collectibles;
	/// <summary>
	/// Stays null until a save file is read or the first Collect, so the lookup methods must handle
	/// null.
	/// </summary>
	private List<CollectibleState> collectibleSaveData;

	//Counts
	private const int chapter1CollectibleCount = 3;
	private const int chapter2CollectibleCount = 4;
	private const int chapter3CollectibleCount = 4;
	private const int chapter4CollectibleCount = 2;
	//Bounds
	private int chapter1Bounds;
	/// <summary>
	/// Exclusive upper id limits per chapter: 3, 7, 11 and 13, so ids 0 to 12 are mapped.
	/// </summary>
	private int chapter2Bounds;
	private int chapter3Bounds;
	private int chapter4Bounds;

    private int selectedCollectible;

    void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}

		// Only this path is read or written, and each save overwrites the whole file.
		collectibleSavePath = Application.persistentDataPath + "/coll.macrotis" ;
		LoadCollectibleData();
	}

    public void Start()
    {
        chapter1Bounds = chapter1CollectibleCount;
		chapter2Bounds = chapter1Bounds + chapter2CollectibleCount;
		chapter3Bounds = chapter2Bounds + chapter3CollectibleCount;
		chapter4Bounds = chapter3Bounds + chapter4CollectibleCount;
    }

	/// <summary>
	/// Collect relies on Start having set the bounds, because it uses them to work out the chapter.
	/// </summary>
	public void Collect(int id)
	{
		bool isFoundInList = false;
		int index = -1;

		if (collectibleSaveData == null)
		{
			collectibleSaveData = new List<CollectibleState>();
		}

		for (int i = 0; i < collectibleSaveData.Count; i++)
		{
			if (collectibleSaveData[i].id == id)
			{
				isFoundInList = true;
				index = i;
				break;
			}
		}

		// A first pickup adds an entry that is both hidden and unlocked, and only this branch
		// reports to Steamworks.
		if (!isFoundInList)
		{
			CollectibleState tempState = new CollectibleState();
			tempState.id = id;
			tempState.isDisabled = true;
			tempState.isUnlocked = true;
			collectibleSaveData.Add(tempState);

            // Once the list holds 13 or more entries, another entry with id 13 is added as hidden
            // and unlocked.
            if(collectibleSaveData.Count >= 13)
            {
                CollectibleState tempState2 = new CollectibleState();
                tempState2.id = 13;
                tempState2.isDisabled = true;
                tempState2.isUnlocked = true;
                collectibleSaveData.Add(tempState2);
            }

			// For example, id 5 is at least 3 and below 7, so chapter is 2; an id of 13 or more
			// keeps chapter 0.
			int chapter = 0;
			//Tell Manager
			if (id < chapter1Bounds)
			{
				chapter = 1;
			}
			else if (id >= chapter1Bounds && id < chapter2Bounds)
			{
				chapter = 2;
			}
			else if (id >= chapter2Bounds && id < chapter3Bounds)
			{
				chapter = 3;
			}
			else if (id >= chapter3Bounds && id < chapter4Bounds)
			{
				chapter = 4;
			}
            SteamworksManager.instance.GetCollectible(id, chapter);
        }
		else if (index > -1)
		{
			// A collectible already on record is hidden again but is not reported a second time.
			collectibleSaveData[index].isDisabled = true;
		}

		SaveCollectibleData();
	}

	public void LoadCollectibleData()
	{
		if (File.Exists(collectibleSavePath))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(List<CollectibleState>));
			FileStream file = File.Open(collectibleSavePath, FileMode.Open);

			// Unreadable XML is logged and leaves the list as it was, which is null on a first
			// load.
			try
			{
				collectibleSaveData = (List<CollectibleState>)serializer.Deserialize(file);
			}
			catch (System.InvalidOperationException)
			{
				Debug.LogWarning("Collectible save data could not be read.");
			}
			finally
			{
				file.Close();
			}
		}
	}

	public void SaveCollectibleData()
	{
		// Nothing is written until the list exists, so an earlier file is not replaced by an empty
		// one.
		if (collectibleSaveData != null)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(List<CollectibleState>));
			FileStream file = File.Create(collectibleSavePath);
			serializer.Serialize(file, collectibleSaveData);
			file.Close();

		}
	}

	/// <summary>
	/// Ids with no record count as visible, so collectibles not yet picked up still show.
	/// </summary>
	public bool isVisible(int id)
	{
		if (collectibleSaveData != null)
		{
			for (int i = 0; i < collectibleSaveData.Count; i++)
			{
				if (collectibleSaveData[i].id == id)
				{
					return !collectibleSaveData[i].isDisabled;
				}
			}
		}
		return true;
	}
    /// <summary>
    /// Ids with no record count as locked, the reverse of the isVisible default.
    /// </summary>
    public bool isUnlocked(int id)
    {
        if (collectibleSaveData != null)
        {
            for (int i = 0; i < collectibleSaveData.Count; i++)
            {
                if (collectibleSaveData[i].id == id)
                {
                    return collectibleSaveData[i].isUnlocked;
                }
            }
        }
        return false;
    }

	/// <summary>
	/// Clears only the hidden flag, so entries stay unlocked, and then saves.
	/// </summary>
	public void ShowAllCollectibles()
	{

		if (collectibleSaveData == null)
			return;

		for (int i = 0; i < collectibleSaveData.Count; i++)
		{
			collectibleSaveData[i].isDisabled = false;
		}
		SaveCollectibleData();
	}

    public void SetSelectedCollectible(int value)
    {
        selectedCollectible = value;
    }

    /// <summary>
    /// Indexes the inspector list with the value last set, or 0 if none was set.
    /// </summary>
    public CollectibleData GetSelectedCollectible()
    {
        return collectibles[selectedCollectible];
    }

}
