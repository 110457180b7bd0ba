/*
 * Loads the game's localized strings once, keeps them in a persistent singleton and serves them by
 * text ID for the chosen language. At startup a copy in the user's Documents folder is compared by
 * version with the copy bundled in Resources: a newer bundled copy replaces the file, otherwise
 * the file is used. SetLanguage flattens the data into one ID-to-text dictionary, and
 * ChangeLanguage rebuilds it and tells the active text components to refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager Instance { get; private set; }
    public LocalizationData localizationData;
    private Dictionary<string, string> currentLanguageTexts;
    private string currentLanguage;

    /// <summary>
    /// A second instance destroys itself, so the data is read once per run.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            LoadLocalizationData(GetLocalizationPath());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Dynamically fetch the writable path
    public static string GetLocalizationPath()
    {
        // Resolves to a textData.derpy file under Documents/Saved Games/<product name>, the same
        // folder SaveLoading uses for saves.
        return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Saved Games", Application.productName), "textData.derpy");   
    }
    
    // Load localization data from Resources
    private void LoadResourceLocalizationData()
    {
        // Used only when no copy exists on disk. It selects EN by default, and leaves
        // localizationData unchanged if the resource is missing.
        TextAsset json = Resources.Load<TextAsset>("localization");
        if (json != null)
        {
            localizationData = JsonUtility.FromJson<LocalizationData>(json.text);
            SetLanguage("EN");
        }
        else
        {
            Debug.LogError("Localization data file not found in Resources!");
        }
    }

    // Load and check for forced updates
    private void LoadLocalizationData(string filePath)
    {
        if (File.Exists(filePath))
        {
            var fileContent = File.ReadAllText(filePath);
            
            Debug.Log(fileContent);
            
            // A file that fails to parse leaves fileData null, which counts as version 0 in the
            // comparison below.
            LocalizationData fileData = null;
            try
            {
                fileData = JsonUtility.FromJson<LocalizationData>(fileContent);
            }
            catch (Exception)
            {
            }
            
            TextAsset resourceJson = Resources.Load<TextAsset>("localization");

            if (resourceJson != null)
            {
                LocalizationData resourceData = JsonUtility.FromJson<LocalizationData>(resourceJson.text);
                
                // Only a strictly newer bundled version wins and is written over the file:
                // resource 3 against file 2 rewrites it, while equal versions keep the file.
                if (resourceData.version > (fileData?.version ?? 0))
                {
                    localizationData = resourceData;
                    string directory = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    
                    File.WriteAllText(filePath, resourceJson.text);   
                }
                else
                {
                    localizationData = fileData;
                }
            }
            else
            {
                Debug.LogError("Localization resource file not found.");
                localizationData = fileData;
            }

            Debug.Log($"Localization Data Loaded: Version {localizationData.version}");
            SetLanguage("EN");
        }
        else
        {
            Debug.Log("Localization data file not found. Loading from Resources and creating file.");

            // Load from Resources to set `localizationData`
            LoadResourceLocalizationData();

            // Ensure the directory exists
            string directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Save Resources JSON as a new file at filePath
            TextAsset resourceJson = Resources.Load<TextAsset>("localization");
            if (resourceJson != null)
            {
                // File.WriteAllText needs the folder created above; once the raw resource text is
                // written, the next start takes the file branch.
                File.WriteAllText(filePath, resourceJson.text);
                Debug.Log("Localization data file created and saved.");
                Debug.Log(localizationData.texts);
            }
        }
    }


    // Change language dynamically
    public void ChangeLanguage(string newLang)
    {
        SetLanguage(newLang);
        // Refresh all dynamic texts
        var interactionTexts = FindObjectsOfType<Interaction>();
        foreach (var dt in interactionTexts)
        {
            dt.UpdateText(newLang);
        }
        // Refresh all UI texts if necessary
        var dynamicUITexts = FindObjectsOfType<UITranslator>();
        foreach (var dt in dynamicUITexts)
        {
            dt.UpdateText(newLang);
        }
    }

    // Load text for the current language
    private void SetLanguage(string langCode)
    {
        currentLanguage = langCode;
        // A fresh dictionary is built on each call; if two entries share a TextID, the later one
        // overwrites the earlier.
        currentLanguageTexts = new Dictionary<string, string>();

        foreach (var entry in localizationData.texts)
        {
            string localizedText = GetLocalizedText(entry, langCode);
            currentLanguageTexts[entry.TextID] = localizedText;
        }
    }
    
    // Get the current language
    public string GetLanguage()
    {
        return currentLanguage;
    }

    // Get localized text by ID
    public string GetLocalizedText(String textID)
    {
        // A missing ID logs a warning and returns a visible placeholder instead of throwing.
        if (currentLanguageTexts.TryGetValue(textID, out var result))
        {
            return result;
        }
        Debug.LogWarning($"TextID {textID} not found in current language texts.");
        return $"[MISSING TEXT: {textID}]";
    }

    // Retrieve localized text for a specific language
    private string GetLocalizedText(TextEntry textEntry, string langCode)
    {
        // Lookup order is the requested code, then EN, then an empty string with an error logged.
        foreach (var localized in textEntry.localizedTexts)
        {
            if (localized.key == langCode)
            {
                return localized.value;
            }
        }
        // Fallback to English if the requested language is not available
        foreach(var localized in textEntry.localizedTexts)
        {
            if (localized.key == "EN")
            {
                return localized.value;
            }
        }

        Debug.LogError($"No localization available for TextID: {textEntry.TextID}");
        return string.Empty;
    }


}
