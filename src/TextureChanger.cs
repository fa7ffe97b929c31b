/*
 * Fills a dropdown with texture quality labels from OptionsManager and selects the stored choice,
 * both on enable and on each LanguageManager language change, and passes user picks back by index.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextureChanger : MonoBehaviour
{
    private Dropdown textureDrop;

    private void Start()
    {
        // Subscribing once in Start keeps the handler active while the object is disabled.
        LanguageManager.instance.languageChanged += OnLanguageChanged;
    }

    private void OnDestroy()
    {
        // Removing the handler stops the event from reaching a destroyed component.
        LanguageManager.instance.languageChanged -= OnLanguageChanged;
    }

    private void OnEnable()
    {
        textureDrop = GetComponent<Dropdown>();
        textureDrop.ClearOptions();
        textureDrop.AddOptions(OptionsManager.instance.GetTextureString());
        textureDrop.value = OptionsManager.instance.GetSelectedTexture();
    }

    private void OnLanguageChanged()
    {
        textureDrop = GetComponent<Dropdown>();
        textureDrop.ClearOptions();
        // Clearing the options resets the selection, so the stored one is shown again with the
        // new labels.
        textureDrop.AddOptions(OptionsManager.instance.GetTextureString());
        textureDrop.value = OptionsManager.instance.GetSelectedTexture();
    }

    public void ValueChanged()
    {
        OptionsManager.instance.ChangeTextureQuality(textureDrop.value);
    }
}
