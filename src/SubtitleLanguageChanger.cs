/*
 * Refills a dropdown with subtitle language labels from OptionsManager each time it is enabled,
 * selects the stored language, and passes picks back.
 */
using UnityEngine;
using UnityEngine.UI;
public class SubtitleLanguageChanger : MonoBehaviour
{
    private Dropdown languageDrop;
    private void OnEnable()
    {
        languageDrop = GetComponent<Dropdown>();
        languageDrop.ClearOptions();
        languageDrop.AddOptions(OptionsManager.instance.GetSubtitleLanguageString());
        languageDrop.value = OptionsManager.instance.GetSelectedSubtitleLanguage();
    }
    /// <summary>
    /// The index sent is a position in the list from GetSubtitleLanguageString.
    /// </summary>
    public void ValueChanged()
    {
		OptionsManager.instance.ChangeSubtitleLanguage(languageDrop.value);
    }
}
