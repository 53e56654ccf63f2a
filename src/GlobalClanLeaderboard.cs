/*
 * Requests the global clan leaderboard and rebuilds the scroll list from the response. Existing
 * rows are always destroyed first. On success one entry per clan is created under the content
 * transform; on failure an error popup is shown and the panel closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalClanLeaderboard : MonoBehaviour
{
    [SerializeField]
    Transform scrollerContent;
    [SerializeField]
    ClanScrollerEntry scrollerPrefab;
    [SerializeField]
    ClanInfoPopup clanInfoPopup;

    public void Initialise()
    {
        GlobalAppData.instance.RequestGlobalClanLeaderboard(PopulateScroller);
    }

    void PopulateScroller(bool bSuccess, List<ClanData> leaderboard)
    {
        int size = scrollerContent.childCount;
        if (size > 0)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                Destroy(scrollerContent.GetChild(i).gameObject);
            }
        }

        if (bSuccess)
        {
            foreach(ClanData clan in leaderboard)
            {
                ClanScrollerEntry obj = Instantiate(scrollerPrefab);
                obj.Initialise(clan, clanInfoPopup, null, false);
                // Position is set before parenting and scale is reset afterwards. SetParent keeps
                // world position and world scale by default, so the new parent's scale would
                // otherwise change the row's local scale.
                obj.gameObject.transform.position = Vector3.zero;
                obj.gameObject.transform.SetParent(scrollerContent);
                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
        else
        {
            PopupData popup = new PopupData();
            popup.bCancel = false;
            popup.headerText = "ERROR";
            popup.bodyText = "Unable to acquire clan leaderboard data, please try again.";
            popup.callback = null;
            UIManager.instance.ShowPopup(popup);
            Close();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
