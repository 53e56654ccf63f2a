/*
 * Shows the ladder popup: ladder name, time left, prizes and two leaderboards, global and friends.
 * Initialise asks GlobalAppData for ladder data the first time, and DataReciever stores the result
 * and fills the view through UpdatePopup. Later opens reuse the stored data. While the ladder
 * runs, UpdateTimer rewrites the countdown once a second until the end time passes. Closing or
 * disabling the popup stops that repeating call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LadderPopupHandler : MonoBehaviour, IClosablePopup
{
    [SerializeField] private Text ladderNameTF;
    [SerializeField] private Text globalTF;
    [SerializeField] private Text friendsTF;
    [SerializeField] private prizeDisplayHandler[] prizeDisplayElements;
    [SerializeField] private Text timeRemainingTF;
    [SerializeField] private Transform ladderContentHolder;
    [SerializeField] private Transform friendsLadderContentHolder;
    [SerializeField] private LeaderboardDisplayHandler ladderEntryPrefab;
    [SerializeField] private LeaderboardDisplayHandler friendLadderEntryPrefab;

    /// <summary>
    /// Starts as an empty LadderInfo, so an empty name marks "not loaded yet".
    /// </summary>
    private LadderInfo ladderData = new LadderInfo();

    public void Initialise()
    {
        gameObject.SetActive(true);

        // Only a missing name triggers a server request; otherwise the cached ladder is shown
        // again.
        if (string.IsNullOrEmpty(ladderData.name))
        {
            GlobalAppData.instance.RequestLadderData(DataReciever);
        }
        else
        {
            UpdatePopup();
        }

        globalTF.text = StringUtility.GetLocalizedString("leaderboard_global");
        friendsTF.text = StringUtility.GetLocalizedString("leaderboard_friends");
    }

    private void DataReciever(bool bSucess, LadderInfo info)
    {
        // The reply can arrive after the popup is destroyed; Unity's overloaded equality makes a
        // destroyed component compare equal to null.
        if(this == null)
        {
            Debug.LogError("[SSLog] LadderPopupHandler is null in DataReceiver callback.");
            return;
        }

        // The info is stored even when the request failed, but the view is redrawn only on
        // success.
        ladderData = info;
        if(bSucess)
        {
            UpdatePopup();
        }
    }

    private void UpdatePopup()
    {
        ladderNameTF.text = ladderData.name;

        if (ladderData.bEnded)
        {
            timeRemainingTF.text = StringUtility.GetLocalizedString("ladder_ended");
        }
        else
        {
            // Runs UpdateTimer at once and then every second, by method name.
            InvokeRepeating("UpdateTimer", 0f, 1f);
        }

        if (ladderData.prizes != null)
        {
            // One prize display element is filled for each prize, by the same index.
            for (int i = 0; i < ladderData.prizes.Count; i++)
            {
                prizeDisplayElements[i].Initialise(ladderData.prizes[i]);
            }
        }

        fillOutLeaderboard(ladderData, ladderContentHolder, ladderEntryPrefab);
        fillOutLeaderboard(ladderData, friendsLadderContentHolder, friendLadderEntryPrefab);
    }

    private void UpdateTimer()
    {
        TimeSpan remaining = ladderData.endTime - GlobalAppData.instance.GetCorrectedLocalTime();

        string s = string.Empty;
        // A negative span means the end time has passed on the corrected clock, so the countdown
        // stops itself.
        if (remaining.TotalSeconds < 0)
        {
            s = StringUtility.GetLocalizedString("ladder_ended");
            CancelInvoke("UpdateTimer");
        }
        else
        {
            s = TimeHelper.GetFormattedTimeRemaining(ladderData.endTime);
        }

        timeRemainingTF.text = s;
    }

    private void fillOutLeaderboard(LadderInfo ladderinfo, Transform container, LeaderboardDisplayHandler leaderboardDisplayHandler)
    {
        // Existing rows are destroyed from the last child to the first, so the whole list is
        // rebuilt on every update.
        int count = container.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                GameObject.Destroy(container.GetChild(i).gameObject);
            }
        }

        foreach (LadderEntry entry in ladderinfo.leaderboard)
        {
            // Both leaderboards are built from the same ladderinfo.leaderboard list and differ
            // only in the row prefab and container.
            LeaderboardDisplayHandler e = Instantiate(leaderboardDisplayHandler);
            e.Initialise(entry, this);
            e.gameObject.transform.SetParent(container, false);
        }
    }

    public void ClosePopup()
    {
        // Calls OnDisable directly to cancel the timer before the object is deactivated.
        OnDisable();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimer");
    }
}
