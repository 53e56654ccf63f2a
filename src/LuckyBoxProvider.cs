using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static LuckyBox;

/// <summary>
/// Class coordinating the opening of Lucky Boxes and the showing of rewards
/// </summary>
public class LuckyBoxProvider : MonoBehaviour
{
    const string LUCKY_BOX_SCENE_NAME = @"LuckyBoxScene";

    private int LuckyBoxSceneId;

    //Lucky Box contents display
    [SerializeField]
    private LuckyBoxLootDisplayHandler LuckyBoxDisplayHandler = null;

    //Call back to the caller of DisplayLuckyBox()
    private Action luckyBoxCallback;

    //Delegate which is handed to this class by the calling Scene to be able to supress and reenable its UI
    public Action HideUIDelegate;
    public Action ShowUIDelegate;

    //Singleton instance property
    public static LuckyBoxProvider Instance { get; internal set; }


    // Called when the object awakes
    void Awake()
    {
        //if instance is not set
        if (Instance == null)
        {
            //instance is set (to this script)
            Instance = this;
        }
        else
        {
            //destroy this
            Destroy(gameObject);
        }
        //prevent auto destruction from scene transition
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Stores the scene's hide/show delegates, collects and shows a pending multiplayer box if
    /// there is one, waits until the display has ended or there was nothing to show, then refreshes
    /// the lucky box status.
    /// </summary>
    public IEnumerator StartMultiplayerLuckyBoxCheck(Action hideUIDelegate, Action showUIDelegate)
    {
        // Flag used to make the coroutine wait till the game receives the result from the server
        bool done = false;

        HideUIDelegate = hideUIDelegate;
        ShowUIDelegate = showUIDelegate;

        // CheckForMPLuckyBox can finish before the box display ends, because the display completes
        // only when the handler calls EndOfLuckyBox; done is set only at that point.
        yield return StartCoroutine(CheckForMPLuckyBox((luckyBoxInfo box) =>
        {
            if (box != null)
            {
                StartCoroutine(ShowLuckyBox(box, () =>
                {
                    LuckyBoxItemDisplayCallback();
                    done = true;
                }));
            }
            else
            {
                done = true;
            }
        }));
        // Makes the status refresh run only after the player has closed the box display.
        yield return new WaitUntil(() => done == true);

        yield return StartCoroutine(GetLuckyBoxStatus());
    }

    /// <summary>
    /// Passes a null box to callback when no match reward is queued or the collect result has no
    /// box; otherwise the opened box arrives through OpenLuckyBox.
    /// </summary>
    IEnumerator CheckForMPLuckyBox(Action<luckyBoxInfo> callback)
    {
        GlobalAppData gApp = GlobalAppData.instance;

        bool done = false;
        // Check if the player completed a multiplayer match
        if (gApp.DEBUG_ListMatchReward.Count > 0)
        {
            //Check match reward
            MatchType matchType = gApp.DEBUG_ListMatchReward[0];
            int availableTurnAmounts = gApp.luckyBoxStatus.GetAvailableLootBoxAmount();
            BackendManager.Instance.CollectMultiplayerLuckyBox(1,
                (collectResult) =>
                {
                    if (collectResult != null && collectResult.BoxItem != null)
                    {
                        CollectLuckyBoxResultData.Box lootBox = collectResult.BoxItem;
                        string boxId = lootBox.boxID;

                        // Only LOOT boxes are opened here.
                        if (collectResult.Type == CollectLuckyBoxResultData.RewardType.CoinBox)
                        {
                            OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, boxId, 0, 0, callback);
                        }
                        else
                        {
                            callback(null);
                        }
                    }
                    else
                    {
                        callback(null);
                    }

                    done = true;
                },
                (errorMsg) =>
                {
                    Debug.LogError("LuckyBoxProvider: Opening lucky box encountered an error: " + errorMsg);
                    callback(null);
                    done = true;
                });
        }
        else
        {
            callback(null);
            done = true;
        }

        // Keeps this coroutine running until the server response has been handled, so the caller's
        // yield return waits for it.
        while (!done)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Has no completion callback; the caller's UI comes back only through ShowUIDelegate in
    /// EndOfLuckyBox.
    /// </summary>
    public void ShowHardCurrencyBoxAsync(int rewardAmount, Action hideUI, Action showUI)
    {
        luckyBoxInfo data = GetEmptyBoxInfo();
        data.luckyBoxName = "credit_box";
        data.hc = rewardAmount;

        HideUIDelegate = hideUI;
        ShowUIDelegate = showUI;

        //Show hard currency lucky box
        ShowLuckyBoxAsync(data, null);
    }

    public IEnumerator GetLuckyBoxStatus()
    {
        var server = GlobalAppData.instance.GetBackendManager();
        bool done = false;

        // A null result keeps the previously cached status; done is set either way so the wait
        // ends.
        server.GetLuckyBoxStatus((LuckyBoxStatus result) =>
        {
            if (result != null)
                GlobalAppData.instance.luckyBoxStatus = result;

            done = true;
        });

        yield return new WaitUntil(() => done == true);
    }

    /// <summary>
    /// callback receives null when the server reports failure. Otherwise it runs only after the
    /// profile and lucky box status have been re-requested, so callers see updated values.
    /// </summary>
    public void OpenLuckyBox(BackendManager server, SlotType slotType, string boxID, int costSC, int costHC, Action<luckyBoxInfo> callback, int boxSlot = -1)
    {
        server.OpenLuckyBox(slotType, boxID, costSC, costHC, (OpenLuckyBoxResultData openResult) =>
        {
            if (openResult == null)
            {
                Debug.LogError("[SSLog] OpenLuckyBox has failed.");
                callback(null);
                return;
            }

            luckyBoxInfo lbData = new luckyBoxInfo();
            lbData.hc = openResult.hc;
            lbData.sc = openResult.sc;
            lbData.luckyBoxName = openResult.name;
            lbData.bonusRate = openResult.bonusRate;
            lbData.luckyBoxID = boxID;

            List<luckyBoxCardInfo> finalCardCollection = new List<luckyBoxCardInfo>();
            // Cards from all drop groups are flattened into one array in enumeration order.
            foreach (var meta in openResult.cardDrops)
            {
                var cards = meta.Value;
                finalCardCollection.AddRange(cards);
            }
            lbData.cards = new luckyBoxCardInfo[finalCardCollection.Count];
            int i = 0;
            foreach (var card in finalCardCollection)
            {
                lbData.cards[i] = card;
                i++;
            }
            // An analytics failure is logged and swallowed so it cannot stop the reward from being
            // delivered.
            try
            {
                AlmeliaDDNAManager.PostOpenChestEvent(costSC, costHC, lbData);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[SSLog] AlmeliaDDNAManager.PostOpenChestEvent failed.{0}", e.Message);
            }


            server.GetUserData((bool success, ProfileData profile) =>
            {
                var gameData = GlobalAppData.instance;
                // A failed profile fetch keeps the old profile; the status request and the
                // callback still run.
                if (success)
                {
                    gameData.playerProfile = profile;
                }

                gameData.RequestLuckyBoxStatusData((bool successLuckyBox, LuckyBoxStatus lbStatus) =>
                {
                    callback(lbData);
                });

            });
        }, boxSlot);
    }

    public void ShowLuckyBoxAsync(luckyBoxInfo data, Action luckBoxDisplayCallback)
    {
        StartCoroutine(ShowLuckyBox(data, luckBoxDisplayCallback));
    }

    public IEnumerator ShowLuckyBox(luckyBoxInfo luckyBox, Action callback)
    {
        // Only one pending callback is kept; starting a second display before the first ends
        // replaces it.
        luckyBoxCallback = callback; //temporarily store callback till end of showing LuckyBox

        yield return GetLuckyBoxInstance();

        LuckyBoxDisplayHandler.gameObject.SetActive(true);
        LuckyBoxDisplayHandler.Initialise(luckyBox, EndOfLuckyBox);
        yield return null;
    }

    /// <summary>
    /// Returns a loaded Lucky box Instance (thant is not active yet)
    /// </summary>
    public IEnumerator GetLuckyBoxInstance()
    {
        //Load the lucky box scene
        yield return SceneManager.LoadSceneAsync(LUCKY_BOX_SCENE_NAME, LoadSceneMode.Additive);

        // The caller's UI is hidden only once the scene has finished loading.
        if (HideUIDelegate != null)
            HideUIDelegate();

        //Find lucky box handler in loaded lucky box scene
        var luckyBoxScene = SceneManager.GetSceneByName(LUCKY_BOX_SCENE_NAME);
        // If several root objects carry a handler, the last one found is used. If none carries
        // one, the previous reference is kept, and the exception below is raised only when that is
        // null too.
        foreach (var go in luckyBoxScene.GetRootGameObjects())
        {
            var lbHandler = go.GetComponent<LuckyBoxLootDisplayHandler>();
            if (lbHandler != null)
            {
                LuckyBoxDisplayHandler = lbHandler;
            }
        }

        if (LuckyBoxDisplayHandler == null)
        {
            throw new Exception(String.Format("LuckyBoxProvider: unable to find LuckyBox Handler in loaded provided scene: {0}", LUCKY_BOX_SCENE_NAME));
        }
    }

    /// <summary>
    /// End of displaying Lucky box
    /// </summary>
    void EndOfLuckyBox()
    {
        //disable LuckyBox object
        LuckyBoxDisplayHandler.gameObject.SetActive(false);

        // Cleared after the call so a later EndOfLuckyBox does not repeat it.
        if (luckyBoxCallback != null)
        {
            luckyBoxCallback();
            luckyBoxCallback = null;
        }

        if (ShowUIDelegate != null)
            ShowUIDelegate();

        // Cleared so the next display has to supply its own delegates.
        HideUIDelegate = null;
        ShowUIDelegate = null;

        // Unloads the additive scene loaded in GetLuckyBoxInstance; every display loads it again.
        SceneManager.UnloadSceneAsync(LUCKY_BOX_SCENE_NAME);
    }

    private void LuckyBoxItemDisplayCallback()
    {
        Debug.Log("END OF LUCKY BOX DISPLAY");
    }

    //************************ Static Methods *************************

    /// <summary>
    /// Returns an empty lucky box with only coins as contents
    /// </summary>
    /// <param name="amount">coin amount</param>
    /// <returns>luckyBoxInfo without card contents and amount of coins provided by parameter</returns>
    public static luckyBoxInfo GetCoinBoxWithAmount(int amount)
    {
        // cards is an empty array, not null, so consumers can iterate it directly.
        luckyBoxInfo data = new luckyBoxInfo()
        {
            sc = amount,
            hc = 0,
            luckyBoxName = "coin_box",
            luckyBoxID = "lbi_10_1",
            cards = new luckyBoxCardInfo[] { },
            slotType = LuckyBox.SlotType.Loot
        };
        return data;
    }

    //Returns an empty lucky box
    public static luckyBoxInfo GetEmptyBoxInfo()
    {
        // cards is an empty array, not null, so consumers can iterate it directly.
        luckyBoxInfo data = new luckyBoxInfo()
        {
            sc = 0,
            hc = 0,
            luckyBoxName = "reward_box",
            luckyBoxID = "lbi_11_1",
            cards = new luckyBoxCardInfo[] { },
            slotType = LuckyBox.SlotType.Loot
        };
        return data;
    }
}
