/*
 * Each time the button is enabled, it is refreshed to show the collectible's thumbnail or the
 * locked image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectibleButtonHelper : MonoBehaviour
{
	public int id;

	public Image thumbnail;

	public Button button;

	private void OnEnable()
	{
		// The id is used both for the unlock check and as the index into the collectibles list, so
		// the two must match.
		if (CollectibleManager.instance.isUnlocked(id))
		{
			thumbnail.sprite = CollectibleManager.instance.collectibles[id].thumbnail;
			button.interactable = true;
		}
		else
		{
			thumbnail.sprite = CollectibleManager.instance.lockedThumbnail;
			// A locked entry cannot be clicked.
			button.interactable = false;
		}
	}
}
