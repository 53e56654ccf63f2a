/*
 * Shows the achievement list popup and a badge that counts claimable achievements. Initialise
 * requests achievement data only while none is stored, so rows are built once and reused on later
 * openings. PopulateData creates one AchievementDisplayHandler per entry and passes itself, so a
 * row can refresh the badge after a claim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Com.Solnolio.Karma;

public class AchievementPopupHandler : MonoBehaviour
{
    #region Fields
    private List<AchievementInfo> data;

    [SerializeField]
    private AchievementDisplayHandler achievementPrefab = null;
    [SerializeField]
    private Transform scrollerContent = null;
    [SerializeField]
    private Text newAchievementTF = null;
    #endregion


    #region Life Time
    public void Initialise()
    {
        gameObject.SetActive(true);

        if (data == null || data.Count == 0)
        {
            GlobalAppData.instance.RequestAchievementData(PopulateData);
        }
    }

    public void ShowAchievementIndicator()
    {
        GlobalAppData.instance.RequestAchievementData(FillOutAchievementIndicator);
    }

    /// <summary>
    /// Counts entries that can be collected and are not completed: three entries where two can be
    /// collected, one of them already completed, give 1.
    /// </summary>
    private void FillOutAchievementIndicator(List<AchievementInfo> data)
    {
        int AmountAvailableForCollection = 0;

        foreach(AchievementInfo datari in data)
        {
            if (datari.CanCollect && !datari.Completed)
            {
                AmountAvailableForCollection++;
            }
        }

        if (AmountAvailableForCollection == 0)
        {
            // Hiding the text's parent removes the whole badge when nothing can be claimed.
            newAchievementTF.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            newAchievementTF.transform.parent.gameObject.SetActive(true);
            newAchievementTF.text = AmountAvailableForCollection.ToString();
        }
    }

    private void PopulateData(List<AchievementInfo> data)
    {
        this.data = data;
        foreach (AchievementInfo datari in data)
        {
            AchievementDisplayHandler newAchiev =  Instantiate<AchievementDisplayHandler>(achievementPrefab);
            newAchiev.Initialise(this, datari);
            // Position is zeroed before parenting; SetParent keeps the world transform, so
            // localScale is reset to one afterwards to undo any scale change from the new parent.
            newAchiev.gameObject.transform.position = Vector3.zero;
            newAchiev.gameObject.transform.SetParent(scrollerContent);

            RectTransform rtr = (RectTransform)newAchiev.gameObject.transform;
            rtr.localScale = Vector3.one;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void SetInteractable(bool newState)
    {
    }
    #endregion
}
