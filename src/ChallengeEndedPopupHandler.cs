/*
 * Shows a popup on enable while ChallengeManager.ChallengeEnded is set; closing clears the flag so
 * later enables skip it.
 */
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeEndedPopupHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject popup;

    void OnEnable()
    {
        if (ChallengeManager.ChallengeEnded)
        {
            popup.SetActive(true);
        }
    }

    public void closeButtonPressed()
    {
        popup.SetActive(false);
        ChallengeManager.ChallengeEnded = false;
    }
}
