using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The options menu's choices. Vsync and texture quality are applied to QualitySettings when
/// changed, the subtitle language is handed to LanguageManager. Labels come from LanguageManager.
/// </summary>
public class OptionsManager : MonoBehaviour
{
    public static OptionsManager instance = null;

    // 0 turns subtitles off.
    public int selectedSubtitle = 1;
    // 0 shows the spiders.
    public int selectedArachno;

    private int selectedVsync;
    private int selectedTexture;
    // In DialogueManager's order; LanguageManager also starts in English.
    private int selectedSubtitleLanguage;
    private List<string> subtitleLanguages = new List<string> { "English", "Türkçe", "Deutsch", "Français", "Italiano", "Español", "Português", "Русский", "中文", "日本語" };

    // The choices last applied, which RevertChanges returns to.
    private int appliedVsync;
    private int appliedTexture;
    private int appliedSubtitleLanguage;
    private int appliedSubtitle;
    private int appliedArachno;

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
        // Vsync index is the vSyncCount (off, every frame); texture index is the mipmap limit
        // (full, half, quarter resolution).
        selectedVsync = QualitySettings.vSyncCount;
        selectedTexture = QualitySettings.masterTextureLimit;
        ApplyChanges();
    }

    public List<string> GetVsyncString()
    {
        return new List<string> { LanguageManager.instance.GetLocalizedText("options.vsync0"), LanguageManager.instance.GetLocalizedText("options.vsync1") };
    }

    public int GetSelectedVsync()
    {
        return selectedVsync;
    }

    public void ChangeVsyncQuality(int value)
    {
        selectedVsync = value;
        QualitySettings.vSyncCount = value;
    }

    public List<string> GetTextureString()
    {
        return new List<string> { LanguageManager.instance.GetLocalizedText("options.texture0"), LanguageManager.instance.GetLocalizedText("options.texture1"), LanguageManager.instance.GetLocalizedText("options.texture2") };
    }

    public int GetSelectedTexture()
    {
        return selectedTexture;
    }

    public void ChangeTextureQuality(int value)
    {
        selectedTexture = value;
        QualitySettings.masterTextureLimit = value;
    }

    public List<string> GetSubtitleLanguageString()
    {
        return subtitleLanguages;
    }

    public int GetSelectedSubtitleLanguage()
    {
        return selectedSubtitleLanguage;
    }

    public void ChangeSubtitleLanguage(int value)
    {
        selectedSubtitleLanguage = value;
        LanguageManager.instance.ChangeLanguage(value);
    }

    public int GetSelectedSubtitle()
    {
        return selectedSubtitle;
    }

    public void ChangeSubtitle(int value)
    {
        selectedSubtitle = value;
    }

    public int GetSelectedArachno()
    {
        return selectedArachno;
    }

    public void ChangeArachno(int value)
    {
        selectedArachno = value;
    }

    /// <summary>
    /// Keeps the current choices as the ones RevertChanges returns to.
    /// </summary>
    public void ApplyChanges()
    {
        appliedVsync = selectedVsync;
        appliedTexture = selectedTexture;
        appliedSubtitleLanguage = selectedSubtitleLanguage;
        appliedSubtitle = selectedSubtitle;
        appliedArachno = selectedArachno;
    }

    /// <summary>
    /// Puts every option back as it was last applied, or as the game started.
    /// </summary>
    public void RevertChanges()
    {
        ChangeVsyncQuality(appliedVsync);
        ChangeTextureQuality(appliedTexture);
        ChangeSubtitleLanguage(appliedSubtitleLanguage);
        ChangeSubtitle(appliedSubtitle);
        ChangeArachno(appliedArachno);
    }
}
