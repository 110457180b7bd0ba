/*
 * Serializable localization data: LocalizationData holds the languages, the text entries and a
 * version number, and each entry pairs a text ID with its key/value strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Language
{

    public string LanguageName;
    public string LangCode;
}

[System.Serializable]
public class LocalizedText
{
    public string key;
    public string value;
}

[System.Serializable]
public class TextEntry
{
    public string TextID;
    public List<LocalizedText> localizedTexts;
}

[System.Serializable]
public class LocalizationData
{
    public List<Language> Languages;
    public List<TextEntry> texts;
    public float version;

}
