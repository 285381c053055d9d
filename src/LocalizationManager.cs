/*
 * Loads one language column of a localization CSV into a key-to-text dictionary in Awake and
 * answers lookups from it. Changing currentLanguage later does not reload the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LocalizationManager : MonoBehaviour {
    public static LocalizationManager lm;
    public TextAsset localizationCSV;
    public string currentLanguage = "English";

    Dictionary<string, string> languageDict = new Dictionary<string, string>();

    private void Awake() {
        lm = this;

        languageDict = CSVParser.GetColumnAsDict(currentLanguage, localizationCSV.text);
    }

    public bool HasLocalization(string key) {
        return languageDict.ContainsKey(key);
    }

    public string GetLocalizedText(string key) {

        string localization = key;

        bool found = languageDict.TryGetValue(key, out localization);
        if (found == false) {
            Debug.LogException(ExtensionMethods.ToException($"No localization found for {key} in language {currentLanguage}"));
            // A missing key is logged and the key itself is returned, so the UI shows the raw id
            // rather than blank text.
            localization = key;
        }

        return localization;
    }

    public bool IsLocalizationId(string id) {
        if (string.IsNullOrEmpty(id)) return false;

        // An id also counts as localized when only its "_body" entry exists.
        if (languageDict.ContainsKey(id)) return true;
        if (languageDict.ContainsKey(id + "_body")) return true; //NOTE: Is dialog, not supported yet

        return false;
    }
}
