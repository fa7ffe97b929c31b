/*
 * Fills the viewer for the selected collectible each time it opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectibleUIHelper : MonoBehaviour
{
	public GameObject image;

	public GameObject text;

	public Text title;

	private CollectibleData collectible;

	private void OnEnable()
	{
		collectible = CollectibleManager.instance.GetSelectedCollectible();
		if (collectible.isImage)
		{
			image.SetActive(true);
			text.SetActive(false);
			image.GetComponent<Image>().sprite = collectible.image;
			title.text = string.Empty;
		}
		else
		{
			image.SetActive(false);
			text.SetActive(true);
			// Keys are built from the id: for id 3 they are "collectible.title3" and
			// "collectible.text3".
			title.text = LanguageManager.instance.GetLocalizedText("collectible.title" + collectible.id);
			text.GetComponent<Text>().text = LanguageManager.instance.GetLocalizedText("collectible.text" + collectible.id);
		}
	}
}
