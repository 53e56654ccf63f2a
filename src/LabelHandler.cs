/*
 * Fills a Text component on Start with a localized string, looked up by stringID when it is set,
 * otherwise by the name of the assigned LocalisationEntry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using GameSparks.Analytics;

[RequireComponent(typeof(Text))]
public class LabelHandler : MonoBehaviour {
    [SerializeField]
    private Text textField;
    [SerializeField]
    private LocalisationEntry localisationText;
    [SerializeField, Tooltip("stringID has higher priority than localisationText. It is a uniqueID of string table")]
    private string stringID;
    
    private void Start()
    {
        if (textField != null)
        {
            string text = null;
            if (!string.IsNullOrEmpty(stringID))
            {
                text = StringUtility.GetLocalizedString(stringID);
            }
            else if (localisationText != null)
            {
                text = StringUtility.GetLocalizedString(localisationText.name);
                // The entry name is copied into stringID. A null or empty lookup result leaves the
                // text set in the editor unchanged.
                stringID = localisationText.name;
            }

            if (!string.IsNullOrEmpty(text))
            {
                textField.text = text;
            }
        }
    }
}
