/*
 * Loads one language's file into a key-to-string table on Awake and on each ChangeLanguage, which
 * raises languageChanged only after the new table is in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the selected language's strings, read from Resources/Languages/(code) as "key=value"
/// lines. Languages are in DialogueManager's order, starting in English.
/// </summary>
public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance = null;

    public event Action languageChanged;

    private string[] languageCodes = { "en", "tr", "de", "fr", "it", "sp", "br", "ru", "zh", "jp" };
    private Dictionary<string, string> texts;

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
        LoadLanguage(0);
    }

    public void ChangeLanguage(int language)
    {
        LoadLanguage(language);
        if (languageChanged != null)
        {
            languageChanged();
        }
    }

    public string GetLocalizedText(string key)
    {
        // A key missing from the loaded file throws KeyNotFoundException.
        return texts[key];
    }

    private void LoadLanguage(int language)
    {
        // A fresh table, so keys missing from the new file do not keep the old language's text.
        texts = new Dictionary<string, string>();
        TextAsset file = Resources.Load<TextAsset>("Languages/" + languageCodes[language]);
        foreach (string line in file.text.Split('\n'))
        {
            int i = line.IndexOf('=');
            // Skips lines without '=' or with an empty key; for "a=b=c\r" the key is "a" and the
            // value is "b=c".
            if (i > 0)
            {
                texts[line.Substring(0, i)] = line.Substring(i + 1).TrimEnd('\r');
            }
        }
    }
}
