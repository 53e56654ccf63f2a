using UnityEngine;

/// <summary>
/// A localisation asset set in the inspector. Its asset name is the string table key, and
/// localisedString is that key's text in the current language.
/// </summary>
public class LocalisationEntry : ScriptableObject
{
    private LocalisationEntryDataHolder data;

    public string localisedString
    {
        get { return StringUtility.GetLocalizedString(name); }
    }

    /// <summary>
    /// Used for entries made at runtime when no asset was found; the holder keeps their data.
    /// </summary>
    public void Init(LocalisationEntryDataHolder dataHolder)
    {
        data = dataHolder;
    }
}
