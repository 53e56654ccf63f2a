/*
 * Shows the clan news feed: chat messages, card gifts and friendly-battle requests as rows under
 * one scroll content. Initialise requests the stored news, whose callback clears the rows and
 * replays each item oldest first through AddMessageToList, and registers AddMessageToList once
 * with the backend so live items reach the same path. Gift and battle-request rows are kept in
 * lists so a later item from the same owner updates the active row instead of adding one;
 * OnDestroy unregisters the listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanNewsDisplay : MonoBehaviour
{
    [SerializeField] private ScrollRectEx       scrollRect;

    [SerializeField] private Transform          scrollerContent;

    [SerializeField] private GameObject         loadingOverlay;

    [SerializeField] private NewsEntryHandler   newsPrefab;

    [SerializeField] private GiftItemNewsEntry  giftPrefab;

    [SerializeField] private FriendlyBattleRequestNewsEntry friendlyBattleRequestPrefab;

    /// <summary>
    /// Guards against registering the live listener twice when Initialise runs again.
    /// </summary>
    private bool                                bRegisteredListener   = false;

    private List<GiftItemNewsEntry>             giftMessages          = new List<GiftItemNewsEntry>();
    private List<FriendlyBattleRequestNewsEntry> battleRequests       = new List<FriendlyBattleRequestNewsEntry>();

    public void Initialise()
    {
        // Returns early, without requesting news or registering the listener, when the overlay
        // reference is missing.
        if (loadingOverlay == null)
        {
            Debug.LogWarning("Couldnt Init Clan News");
            return;
        }

        loadingOverlay.SetActive(true);
        // The tracking lists are emptied here, while the old rows are only destroyed once the news
        // callback arrives.
        giftMessages.Clear();
        battleRequests.Clear();
        GlobalAppData.instance.RequestClanNewsItems(DisplayNewsItems);

        if (!bRegisteredListener)
        {
            GlobalAppData.instance.GetBackendManager().RegisterClanNewsListener(AddMessageToList);
            bRegisteredListener = true;
        }
    }

    private void OnDestroy()
    {
        // The bool cast uses Unity's object check, so the backend is not touched when the global
        // app data has already been destroyed.
        if ((bool)GlobalAppData.instance)
        {
            GlobalAppData.instance.GetBackendManager().UnRegisterClanNewsListener(AddMessageToList);
        }
        bRegisteredListener = false;
    }

    public void AddMessageToList(NewsItem news)
    {
        switch (news.newsType)
        {
        case NewsItemType.ClanChatMesasge:
        {
            this.SpawnNewsMessage(news);
            break;
        }

        case NewsItemType.ClanCardGift:
        {
            ClanNewsGiftItem gift = (ClanNewsGiftItem)news;
            this.SpawnGiftMessage(gift);

            //Check if current users item and if so reload profile as items were added.
            if (gift.ownerID == GlobalAppData.MyProfile.userID)
            {
                AlmeliaUtility.ReloadProfile(() => {});
            }
            break;
        }

        case NewsItemType.ClanFriendlyBattleRequest:
        {
            ClanNewsFriendlyBattleRequest friendlyBattleReq = (ClanNewsFriendlyBattleRequest)news;
            this.SpawnFriendlyBattleRequest(friendlyBattleReq);
            break;
        }

        // Any other news type throws, which also stops DisplayNewsItems from replaying the
        // remaining items in its list.
        default:
            {
            var error = "ClanNewsDisplay: Unhandled ClanMessageType: " + news.newsType.ToString() + "! Either add handling or don't allow this type of message in team chat history.";
            throw new Exception(error);
            }
        }
    }

    public void UpdateGiftNewsItem(ClanNewsGiftItem news)
    {
    }

    private void DisplayNewsItems(List<NewsItem> newsEntries)
    {
        if (this.scrollerContent == null)
        {
            Debug.LogWarning("Couldnt Display News");
            return;
        }

        int messageChildren = scrollerContent.childCount;

        if (messageChildren > 0)
        {
            for (int i = messageChildren - 1; i >= 0; i--)
            {
                GameObject.Destroy(scrollerContent.GetChild(i).gameObject);
            }
        }

        if (newsEntries != null)
        {
            // Sorting newest first and then reversing leaves the list oldest first, so each added
            // row is appended below older ones and the newest ends at the bottom. Example: times
            // 5, 9, 7 sort to 9, 7, 5 and reverse to 5, 7, 9.
            newsEntries.Sort((NewsItem x, NewsItem y) => y.registerTime.CompareTo(x.registerTime));
            newsEntries.Reverse();

            foreach (NewsItem item in newsEntries)
            {
                AddMessageToList(item);
            }
        }

        loadingOverlay.SetActive(false);
    }

    private void SpawnNewsMessage(NewsItem news)
    {
        //Spawn prefab
        NewsEntryHandler newsEntryInstance = GameObject.Instantiate(this.newsPrefab);
        newsEntryInstance.Initialise(news);
        newsEntryInstance.gameObject.transform.position = Vector3.zero;
        newsEntryInstance.gameObject.transform.SetParent(this.scrollerContent);
        newsEntryInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        // Invoke finds the method by its name string, so renaming UpdateAtEndOfFrame requires
        // changing this string; the scroll to the bottom happens after 0.1 seconds.
        this.Invoke("UpdateAtEndOfFrame", 0.1f);
    }


    private void SpawnGiftMessage(ClanNewsGiftItem news)
    {
        // The sender's name becomes the row header before the row is initialised.
        news.header = news.ownerName;
        //Search for gift, if already exist reuse.
        GiftItemNewsEntry currentActive = this.giftMessages.Find
        (
            (GiftItemNewsEntry x) =>
            {
                bool active = true;
                return x.OwnerID() == news.ownerID && x.GiftItemData.active == active;
            }
        );

        if (currentActive != null)
        {
            currentActive.Initialise(news);
        }
        else //Spawn new prefab
        {
            GiftItemNewsEntry newsEntryInstance = SpawnNewsEntry<GiftItemNewsEntry>(news);
            this.giftMessages.Add(newsEntryInstance);
        }
    }

    private void SpawnFriendlyBattleRequest(ClanNewsFriendlyBattleRequest friendlyBattleRequest)
    {
        friendlyBattleRequest.header = friendlyBattleRequest.ownerName;

        //Search for battle request, if already exist reuse.
        FriendlyBattleRequestNewsEntry currentActive = this.battleRequests.Find
        (
            (FriendlyBattleRequestNewsEntry x) =>
            {
                bool active = true;
                return x.FriendlyBattleReqData.ownerID == friendlyBattleRequest.ownerID && x.FriendlyBattleReqData.active == active;
            }
        );

        if (currentActive != null)
        {
            currentActive.Initialise(friendlyBattleRequest);
        }
        else //Spawn new prefab
        {
            FriendlyBattleRequestNewsEntry newsEntryInstance = SpawnNewsEntry<FriendlyBattleRequestNewsEntry>(friendlyBattleRequest);
            this.battleRequests.Add(newsEntryInstance);

            // Only a newly spawned request scrolls to the bottom, after 0.49 seconds; refreshing
            // an existing row leaves the scroll position alone.
            Invoke("ScrollToBottom", 0.49f);
        }
    }

    /// <summary>
    /// Picks the prefab from T; only GiftItemNewsEntry and FriendlyBattleRequestNewsEntry have one
    /// here, and the row is initialised, parented and rescaled the same way as chat rows.
    /// </summary>
    private T SpawnNewsEntry<T>(ITitledMessage newsItem) where T : NewsEntryHandler
    {
        T prefab = null;
        if (typeof(T) == typeof(FriendlyBattleRequestNewsEntry))
        {
            prefab = friendlyBattleRequestPrefab as T;
        } 
        else if (typeof(T) == typeof(GiftItemNewsEntry)) 
        {
            prefab = giftPrefab as T;
        }

        T newsEntryInstance = GameObject.Instantiate(prefab);
        newsEntryInstance.Initialise(newsItem);
        newsEntryInstance.gameObject.transform.position = Vector3.zero;
        newsEntryInstance.gameObject.transform.SetParent(this.scrollerContent);
        newsEntryInstance.transform.localScale = new Vector3(1f, 1f, 1f);

        return newsEntryInstance;
    }

    private void UpdateAtEndOfFrame()
    {
        // Normalized position (0, 0) is the bottom-left of the scroll area.
        this.scrollRect.normalizedPosition = new Vector2(0f,0f);
    }

    private void ScrollToBottom()
    {
        // Vertical 0 is the bottom; forcing a canvas update applies the layout immediately.
        this.scrollRect.verticalNormalizedPosition = 0.0f;
        Canvas.ForceUpdateCanvases();
    }
}
