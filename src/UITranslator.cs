/*
 * On Awake, fills each listed TMP text field with LanguageManager's localized string for its ID.
 */
using UnityEngine;
using TMPro;

public class UITranslator : MonoBehaviour
{
    public UIElement[] uIElements;

    void Awake()
    {
        UpdateText(LanguageManager.Instance.GetLanguage());
    }

    public void UpdateText(string langCode){
        foreach (UIElement ui in uIElements)
        {
            ui.textField.text = LanguageManager.Instance.GetLocalizedText(ui.textID);
        }
    }

    [System.Serializable]
    public class UIElement
    {
        public string textID;
        public TMP_Text textField;
    }
}
