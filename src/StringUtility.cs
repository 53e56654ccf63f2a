using UnityEngine;

/// <summary>
/// Looks strings up in the loaded StringTable data for the language chosen in GlobalAppData.
/// A key that is not in the table (or no table loaded yet) gives an empty string, so callers can
/// fall back to their own text; a row without text for the chosen language falls back to English.
/// </summary>
public static class StringUtility
{
    public static string GetLocalizedString(string key)
    {
        GlobalAppData appData = GlobalAppData.instance;
        if (string.IsNullOrEmpty(key) || appData == null || appData.stringDictionary == null)
        {
            return string.Empty;
        }

        StringTable row;
        if (!appData.stringDictionary.TryGetValue(key, out row) || row == null)
        {
            Debug.LogWarning("StringUtility: no localisation for key: " + key);
            return string.Empty;
        }

        string text = GetTextForLanguage(row, appData.LocalisationID);
        if (string.IsNullOrEmpty(text))
        {
            text = row.en;
        }
        return text ?? string.Empty;
    }

    private static string GetTextForLanguage(StringTable row, LanguageCode language)
    {
        switch (language)
        {
            case LanguageCode.DE: return row.de;
            case LanguageCode.FR: return row.fr;
            case LanguageCode.IT: return row.it;
            case LanguageCode.ES: return row.es;
            case LanguageCode.RU: return row.ru;
            default: return row.en;
        }
    }
}
