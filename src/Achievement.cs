/*
 * Asks SteamworksManager to set an achievement named from chapter and id whenever a Player-tagged
 * collider enters the trigger or GetAchievementWithMagicalForm is called, then deactivates this
 * object.
 */
using UnityEngine;

public class Achievement : MonoBehaviour
{
    public int chapter;
    public int id;

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(TagHelper.Player))
        {
            // Chapter 2 and id 5 give the key "ACHIEVEMENT_2_5".
            SteamworksManager.instance.SetAchievement("ACHIEVEMENT_" + chapter + "_" + id);
            this.gameObject.SetActive(false);
        }
    }

    public void GetAchievementWithMagicalForm()
    {
        SteamworksManager.instance.SetAchievement("ACHIEVEMENT_" + chapter + "_" + id);
        this.gameObject.SetActive(false);
    }
}
