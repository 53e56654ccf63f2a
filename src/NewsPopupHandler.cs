/*
 * Fills the news popup's scroll list from two sources: news items fetched through GlobalAppData
 * and inbox mail fetched from the backend. News is requested only while none is cached, and a
 * failed request shows a retry popup that calls Initialise again or closes the popup. Inbox mail
 * is fetched on every open, but each mail id is added only once, and each new entry is placed at
 * the top of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsPopupHandler : MonoBehaviour
{
    [SerializeField] private Transform scrollerContent;
    [SerializeField] private NewsEntryHandler newsEntryPrefab;
    [SerializeField] private RewardedNewsEntryHandler rewardedNewsEntryHandler;

    private List<NewsItem> newsItems = new List<NewsItem>();
    /// <summary>
    /// Ids of mail already shown, so opening the popup again adds no duplicate rows.
    /// </summary>
    private List<string> mailList = new List<string>();

    public void Initialise()
    {
        gameObject.SetActive(true);

        // News is requested only while the cache is empty, but inbox mail is fetched on every
        // open.
        if (newsItems.Count == 0)
        {
            GlobalAppData.instance.RequestNewsData(NewsDataCallback);
        }

        GlobalAppData.instance.GetBackendManager().GetInbox(InboxDataCallback);
    }

    private void NewsDataCallback(bool bSuccess, List<NewsItem> news)
    {
        if (bSuccess)
        {
            newsItems = news;
            UpdatePopup();
        }
        else
        {
			PopupData errorPopup = new PopupData();
			// With cancel allowed, confirming retries through Initialise and cancelling closes the
			// popup.
			errorPopup.bCancel = true;
			errorPopup.headerText = "ERROR";
			errorPopup.bodyText = "Unable to contact server, retry?";
			errorPopup.callback = ErrorPopupCallback;

			UIManager.instance.ShowPopup(errorPopup);
        }
    }

	private void InboxDataCallback(bool bSuccess, List<MailEntity> mails)
	{
		// Only a null list is checked; the success flag is ignored.
		if (mails == null)
		{
			return;
		}

		foreach (MailEntity mail in mails)
		{
            // Just in case.
            if (mailList.Contains(mail.GetID()))
            {
                continue;
            }

            NewsEntryHandler newEntry = new NewsEntryHandler();

            // Mail of type "item" uses the rewarded entry prefab; every other type uses the plain
            // news prefab.
            if (mail.mailType == "item")
            {
                newEntry = Instantiate(rewardedNewsEntryHandler);
            }
            else
            {
                newEntry = Instantiate(newsEntryPrefab);
            }

            newEntry.Initialise(mail);
			newEntry.gameObject.transform.position = Vector3.zero;
			newEntry.gameObject.transform.SetParent(scrollerContent);
            newEntry.transform.localScale = new Vector3(1f, 1f, 1f);
            // Each new mail goes to the top, so the last mail in the list ends up first.
            newEntry.transform.SetAsFirstSibling();

            // Add to the cached list.
            mailList.Add(mail.GetID());
        }
	}

    private void ErrorPopupCallback(bool bConfirm)
    {
        if (bConfirm)
        {
            Initialise();
        }
        else
        {
            Close();
        }
    }

    private void UpdatePopup()
    {
        foreach (NewsItem item in newsItems)
        {
            NewsEntryHandler newEntry = Instantiate(newsEntryPrefab, scrollerContent, false);
            newEntry.Initialise(item);
            // With several items each is moved to the top, reversing the list order; a single item
            // is left in place and a layout refresh is scheduled 0.1 s later.
            if (newsItems.Count > 1)
            {
                newEntry.transform.SetAsFirstSibling();
            }
            else
            {
                Invoke("refresh", 0.1f);
            }
        }
    }

    private void refresh()
    {
        // Disabling and re-enabling the layout group makes it lay out the children again.
        scrollerContent.GetComponent<VerticalLayoutGroup>().enabled = false;
        scrollerContent.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

	public void Close()
    {
        gameObject.SetActive(false);
    }
}
