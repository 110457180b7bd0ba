using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelector : MonoBehaviour
{
    public TMP_Dropdown languageDropdown; // Assign in Inspector
    public Image flagImage; // Assign in Inspector

    private void Start()
    {
        PopulateDropdown();
        languageDropdown.onValueChanged.AddListener(OnLanguageChanged);
        // Applies the starting selection, since onValueChanged fires only when the value changes.
        OnLanguageChanged(languageDropdown.value); // Initialize display
    }

    private void PopulateDropdown()
    {
        // Options are added in list order, so a dropdown index is also an index into Languages;
        // OnLanguageChanged relies on this.
        List<Language> languageIds = LanguageManager.Instance.localizationData.Languages;
        languageDropdown.ClearOptions();
        List<string> options = new();

        foreach (var lang in languageIds)
        {
            options.Add(lang.LanguageName);
        }

        languageDropdown.AddOptions(options);
    }

    private void OnLanguageChanged(int index)
    {
        List<Language> languageIds = LanguageManager.Instance.localizationData.Languages;

        // Get the language code (LangCode) from the selected index
        string selectedLangCode = languageIds[index].LangCode;

        // Call ChangeLanguage with the language code
        LanguageManager.Instance.ChangeLanguage(selectedLangCode);
        Debug.Log("lang: " + selectedLangCode);


        // Update the flag image based on the selected language
        string selectedLang = languageIds[index].LanguageName;
        UpdateFlagImage(selectedLang);
    }


    private void UpdateFlagImage(string languageName)
    {
        // Load the sprite dynamically from Resources/Sprites/Flags
        Sprite flagSprite = Resources.Load<Sprite>($"Sprites/Flags/{languageName}_Flag");
        // A language named "X" loads "Sprites/Flags/X_Flag"; when none is found the previous flag
        // stays shown.
        if (flagSprite != null)
        {
            flagImage.sprite = flagSprite;
        }
        else
        {
            Debug.LogWarning($"Flag sprite for {languageName} not found in Resources/Sprites/Flags/");
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so the dropdown keeps no listener pointing at a destroyed selector.
        languageDropdown.onValueChanged.RemoveListener(OnLanguageChanged);
    }
}
