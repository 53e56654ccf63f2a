/*
 * Builds and runs the store screen from StoreData. It fills five containers with StoreCardHandler
 * items for cards, card offers, crates, currency bundles and soft currency bundles. Each purchase
 * runs through a confirmation popup, a currency check, a backend call and a lucky-box reveal.
 * Initialise starts the chain, and StoreDataCallback populates the screen. A coroutine reloads
 * everything when the backend's store bundle ID changes. Card prices rise with purchases already
 * made, counted per card ID in StoreStatus.Current.cardPurchases.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;

public class StoreScreenHandler : ScreenHandlerBase
{
    private StoreData data;
    [SerializeField] private GameObject loadingOverlay;
    [SerializeField] private ScrollRect storeScroller;
    [SerializeField] private Transform cardStoreContent;
    [SerializeField] private Transform chestStoreContent;
    [SerializeField] private Transform IAPStoreContent;
    [SerializeField] private Transform softCurrencyStoreContent;
    [SerializeField] private Transform cardOffersContent;
    [SerializeField] private GameObject[] cardOfferObjects;
    [SerializeField] private StoreCardHandler UnitCardPrefab;
    /// <summary>
    /// Indexed by position in data.cards, which is also each card's number, so a purchased card's
    /// handler can be refreshed in place.
    /// </summary>
    StoreCardHandler[] storeCardHandlers;
    [SerializeField] private PurchaseConfirmationHandler purchaseConfirmPopup;
    [SerializeField] private PopupMessageHandler messagePopup;
    [SerializeField] private Text remainingTimeTF;
    [SerializeField] private Text remainingCardOffersTimeTF;
    [SerializeField] private FirstTimeBuyerPackHandler firstTimeBuyerPackHandler;
    Coroutine crScheduler;

    /// <summary>
    /// Starts at -1 so the scheduler only compares against IDs recorded after a successful load.
    /// </summary>
    int lastStoreBundleID = -1;
    /// <summary>
    /// Holds the currency bundle whose userSegment is "ftb", set during population. It is kept out
    /// of the regular bundle list and bought through FirstTimeBuyerButtonClicked.
    /// </summary>
    currencyBundleData firstTimeBuyerData;

    /// <summary>
    /// Holds the data.cards index of the card whose confirmation popup is open, or -1. After a
    /// successful purchase the popup for that card is reopened and its price is recomputed.
    /// </summary>
    int purchasedCard = -1;

    [SerializeField] private LocalisationEntry errorMessageHeader;
    [SerializeField] private LocalisationEntry errorMessageStoreLoad;
    [SerializeField] private LocalisationEntry errorMessagePurchaseFail;
    [SerializeField] private LocalisationEntry errorMessageNotEnoughCurrency;

    /// <summary>
    /// Static, so it blocks a second real-money purchase across every store screen instance until a
    /// purchase callback clears it.
    /// </summary>
    static bool isRunningIAP = false;

    public override void Initialise()
    {
        base.Initialise();
        loadingOverlay.SetActive(true);

        // Store data is requested whether or not the bought-offers query succeeds, so the store
        // still loads when that query fails.
        BackendManager.Instance.GetAlreadyBoughtSpecialOffers(() => {
            Debug.Log("Successfully received bought special offers info.");
            GlobalAppData.instance.RequestStoreData(StoreDataCallback);
        }, () => {
            Debug.LogError("Error while receiving bought special offers info.");
            GlobalAppData.instance.RequestStoreData(StoreDataCallback);
        });
    }

    void StoreDataCallback(bool bSuccess, StoreData data)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply that arrives after the screen is gone is dropped.
        if (this == null)
        {
            Debug.LogWarning("Couldnt Init Store");
            return;
        }

        if (bSuccess)
        {
            this.data = data;
            OnScreenActivate();

            lastStoreBundleID = GlobalAppData.instance.GetBackendManager().GetStoreBundleID();
            if (crScheduler == null)
            {
                // The scheduler starts only once, even though a store reload calls this callback
                // again.
                crScheduler = StartCoroutine(RunScheduler(1f));
            }

            if (GlobalAppData.instance.playerProfile.firstTimeBuyerToken > 0)
            {
                // A positive token calls the first-time-buyer reward path directly, with no new
                // purchase, so its box opens.
                iapPurchaseCallback(true, 0, string.Empty);
            }
            else if (GlobalAppData.instance.playerProfile.hasBoughtFirstTimeBuyerPackage)
            {
                firstTimeBuyerPackHandler.Hide();
            }
            else if (!GlobalAppData.instance.playerProfile.hasBoughtFirstTimeBuyerPackage)
            {
                InitFirstTimeBuyerPack();
            }
        }
        else
        {
            // On failure a cancellable popup offers a retry; ErrorLoadingStoreCallback requests
            // the data again only when the player confirms.
            PopupData popupData = new PopupData();
            popupData.bCancel = true;
            popupData.headerText = errorMessageHeader.localisedString;
            popupData.bodyText = errorMessageStoreLoad.localisedString;
            popupData.callback = ErrorLoadingStoreCallback;

            UIManager.instance.ShowPopup(popupData);
        } 
    }

    public override void OnScreenActivate()
    {
        base.OnScreenActivate();
        PopulateCardScroller();

        if (GlobalAppData.instance.bScrollToCurrency)
        {
            GlobalAppData.instance.bScrollToCurrency = false;
            // Runs at 0.49 s, just before ShowUI hides the loading overlay at 0.5 s after
            // population.
            Invoke("ScrollToCurrencyBundle", 0.49f);
        }
    }
    
    void Update()
    {
        // Refreshes the reset countdown label every frame.
        getTimeUntilCardStoreReset();
    }

    IEnumerator RunScheduler(float interval)
    {
        while (true)
        {
            // Polls once per interval. A changed bundle ID triggers a full Initialise, which
            // requests the data again and repopulates the screen.
            int storeID = GlobalAppData.instance.GetBackendManager().GetStoreBundleID();
            if (lastStoreBundleID != storeID)
            {
                lastStoreBundleID = storeID;
                Initialise();
            }
            yield return new WaitForSeconds(interval);
        }
    }

    void InitFirstTimeBuyerPack()
    {
        foreach (var bundle in GlobalAppData.instance.currencyBundles)
        {
            if (bundle.userSegment == "ftb")
            {
                // rewardIDs must hold at least three colon-separated IDs, and each must exist in
                // rewardDictionary. They are passed in the order rewardDataSC, rewardDataHC,
                // rewardDataCards. If several bundles match, the last one initialises the handler.
                var rewards = bundle.rewardIDs.Split(':');

                rewardData rewardDataSC = GlobalAppData.instance.rewardDictionary[rewards[0]];
                rewardData rewardDataHC = GlobalAppData.instance.rewardDictionary[rewards[1]];
                rewardData rewardDataCards = GlobalAppData.instance.rewardDictionary[rewards[2]];

                firstTimeBuyerPackHandler.Initialise(rewardDataSC, rewardDataHC, rewardDataCards, bundle);
            }
        }
    }

    void ErrorLoadingStoreCallback(bool bConfirm)
    {
        if (bConfirm)
        {
            GlobalAppData.instance.RequestStoreData(StoreDataCallback);
        }
    }

    void PopulateCardScroller()
    {
        // The overlay reference compares equal to null once destroyed, so this stops population on
        // a torn-down screen.
        if (loadingOverlay == null)
        {
            Debug.LogWarning("Couldnt PopulateCardScroller");
            return;
        }

        loadingOverlay.SetActive(true);

        // Every container is emptied before rebuilding, so each repopulation replaces the items
        // rather than adding duplicates.
        int count = cardStoreContent.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; --i)
            {
                Destroy(cardStoreContent.GetChild(i).gameObject);
            }
        }

        count = chestStoreContent.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; --i)
            {
                Destroy(chestStoreContent.GetChild(i).gameObject);
            }
        }

        count = IAPStoreContent.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; --i)
            {
                Destroy(IAPStoreContent.GetChild(i).gameObject);
            }
        }

        count = softCurrencyStoreContent.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; --i)
            {
                Destroy(softCurrencyStoreContent.GetChild(i).gameObject);
            }
        }

        count = cardOffersContent.childCount;
        if (count > 0)
        {
            for (int i = count - 1; i >= 0; --i)
            {
                Destroy(cardOffersContent.GetChild(i).gameObject);
            }
        }

        // The containers are cleared even when data is missing, and the overlay then stays visible
        // because ShowUI is never scheduled.
        if (data == null)
        {
            Debug.LogError("Data not loaded yet");
            return;
        }

        storeCardHandlers = new StoreCardHandler[data.cards.Count];

        for (int i = 0; i < data.cards.Count; i++)
        {
            storeCardHandlers[i] = Instantiate(UnitCardPrefab);
            refreshCardhandler(storeCardHandlers[i], data.cards[i], i);
            storeCardHandlers[i].gameObject.transform.SetParent(cardStoreContent, false);
        }

        foreach (var item in data.specialOffers)
        {
            // Offers the player already bought are skipped, so each special offer can be bought
            // once.
            if (GlobalAppData.instance.BoughtSpecialOffers.Contains(item.uniqueID))
            {
                continue;
            }

            if (item.type == "card")
            {
                StoreCardData offer = new StoreCardData();
                // A positive hard-currency price wins; otherwise the soft-currency price is used.
                // For example, priceHC 0 and priceSC 500 give a 500 soft-currency offer.
                if (item.priceHC > 0)
                {
                    offer.cost = offer.currentCost = item.priceHC;
                    offer.currencyCode = CurrencyType.HardCurrency;
                }
                else
                {
                    offer.cost = offer.currentCost = item.priceSC;
                    offer.currencyCode = CurrencyType.SoftCurrency;
                }
    			offer.id = item.id;
    			offer.amount = item.amount;
                // A nonempty offerID makes PurchaseCardsConfirm route this item to
                // BuySpecialOffer.
                offer.maxPurchaseAmount = 1;
                offer.offerID = item.uniqueID;

                StoreCardHandler storeCardHandler = Instantiate(UnitCardPrefab);
                storeCardHandler.gameObject.transform.SetParent(cardOffersContent, false);
                storeCardHandler.Initialise( 
                    offer, 
                    PurchaseCardOffer
                );

                UIManager.instance.setStoreHighlight(true);
                var remainingEventTimeString = TimeHelper.GetRemainingTimeString(item.getEndDate());
                var timeTitleString = StringUtility.GetLocalizedString("endsIn") + " ";
                timeTitleString += remainingEventTimeString;
                // The label is overwritten for each shown offer, so it ends up showing the last
                // offer's remaining time.
                remainingCardOffersTimeTF.text = timeTitleString;

            }
        }

        foreach (var item in cardOfferObjects)
        {
            // The offer section's objects are shown only when the offers container has children.
            item.SetActive(cardOffersContent.childCount > 0);
        }

        foreach (var crate in data.crates)
        {
            GameObject obj = Instantiate(UnitCardPrefab.gameObject);
            StoreCardHandler handler = obj.GetComponent<StoreCardHandler>();
            handler.Initialise(crate, PurchaseCrate);

            obj.transform.SetParent(chestStoreContent, false);
        }

        foreach (var bundle in data.currencyBundles)
        {
            if (bundle.userSegment == "ftb")
            {
                firstTimeBuyerData = bundle;
                continue;
            }

            GameObject obj = Instantiate(UnitCardPrefab.gameObject);
            StoreCardHandler handler = obj.GetComponent<StoreCardHandler>();
            handler.Initialise(bundle, PurchaseBundle);

            obj.transform.SetParent(IAPStoreContent, false);
        }

        foreach (var bundle in data.softCurrencyBundles)
        {
            GameObject obj = Instantiate(UnitCardPrefab.gameObject);
            StoreCardHandler handler = obj.GetComponent<StoreCardHandler>();
            handler.Initialise(bundle, PurchaseSoftCurrencyBundle);

            obj.transform.SetParent(softCurrencyStoreContent, false);
        }

        // Hides the loading overlay half a second later through ShowUI.
        Invoke("ShowUI", 0.5f);
    }

    void refreshCardhandler(StoreCardHandler storeCardHandler, StoreCardData storeCardData, int storeNumber)
    {
        // Storing the index lets PurchaseCard record purchasedCard for refreshing after a
        // purchase.
        storeCardData.number = storeNumber;
        storeCardData.currentCost = getCurrentPrize(storeCardData);
        storeCardHandler.Initialise(storeCardData, new System.Action<StoreCardData>(PurchaseCard));
    }

    void ScrollToCurrencyBundle()
    {
        // A normalized vertical position of 0 is the bottom of the ScrollRect, where the currency
        // bundles are laid out. Forcing a canvas update applies it right away.
        storeScroller.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }

    void ShowUI()
    {
        loadingOverlay.SetActive(false);
    }

    void PurchaseBundle(currencyBundleData bundle)
    {
        if (isRunningIAP)
        {
            return;
        }

        isRunningIAP = true;

        // "ftb" bundles complete through iapPurchaseCallback, which opens a first-time-buyer box.
        // Other bundles complete through BundlePurchaseCallback, which shows the hard currency
        // gained.
        if (bundle.userSegment == "ftb")
        {
            IAPHelper.Instance.Purchase(bundle.GetBundleID(), iapPurchaseCallback);
        }
        else
        {
            IAPHelper.Instance.Purchase(bundle.GetBundleID(), BundlePurchaseCallback);
        } 
    }

    void PurchaseSoftCurrencyBundle(softCurrencyBundleData bundle)
    {
        // This crate object only feeds the confirmation popup its price, currency and icon. The
        // original bundle goes to SoftCurrencyConfirmCallback.
        StoreCrateData forConfirmationPopup = new StoreCrateData();
        forConfirmationPopup.cost = bundle.priceHC;
        forConfirmationPopup.currencyCode = CurrencyType.HardCurrency;
        forConfirmationPopup.id = bundle.uniqueID;
        forConfirmationPopup.iconId = bundle.uniqueID;

        purchaseConfirmPopup.Initialise(forConfirmationPopup, bundle, SoftCurrencyConfirmCallback);
    }

    void SoftCurrencyConfirmCallback(softCurrencyBundleData bundle)
    {
        if (GlobalAppData.instance.playerProfile.hardCurrency < bundle.priceHC)
        {
            ShowNotEnoughHCPopup();
            return;
        }

        // Interaction is blocked until SoftCurrencyBundlePurchaseCallback re-enables it.
        UIManager.instance.SetUIInteractionState(false, true);
        GlobalAppData.instance.PurchaseCurrencyBundlePack(bundle.uniqueID, SoftCurrencyBundlePurchaseCallback);
    }

    void SoftCurrencyBundlePurchaseCallback(Zaltavik.CloudCodeResult result)
    {
        UIManager.instance.SetUIInteractionState(true, true);

        // Success needs a "success" entry that converts to true. Anything else shows the
        // purchase-failed popup.
        if (result.result.ContainsKey("success"))
        {
            bool success = System.Convert.ToBoolean(result.result["success"]);
            if (success)
            {
                if (result.result.ContainsKey("amount") && result.result.ContainsKey("priceHC"))
                {
                    int scAmount = 0;
                    int hcCost = 0;
                    // TryParse leaves 0 when a value can't be parsed, so the box and transaction
                    // report then show 0.
                    int.TryParse(result.result["amount"].ToString(), out scAmount);
                    int.TryParse(result.result["priceHC"].ToString(), out hcCost);
                    luckyBoxInfo boxInfo = new luckyBoxInfo 
                    { 
                        sc = scAmount, 
                        hc = 0, 
                        luckyBoxName = "coin_box", 
                        luckyBoxID = "lbi_10_1", 
                        cards = new luckyBoxCardInfo[0],
                        slotType = LuckyBox.SlotType.Loot
                    };

                    LuckyBoxProvider.Instance.HideUIDelegate = delegate { 
                        UIManager.instance.SetCameraActivationState(false);
                    };
                    // LuckyBoxProvider is a shared singleton, so each purchase path sets its own
                    // show and hide delegates before displaying a box.
                    LuckyBoxProvider.Instance.ShowUIDelegate = delegate { 
                        UIManager.instance.SetCameraActivationState(true); 
                        UIManager.instance.SetUIInteractionState(true, true);
                    };

                    LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () => {});

                    BackendManager.Instance.SendTransactionData(
                        "hc", 
                        hcCost, 
                        "SC BUNDLE: " + scAmount, 
                        0f
                    );
                }

                // The profile is fetched again so the header shows the new currency totals.
                GlobalAppData.instance.GetBackendManager().GetUserData((userDataSuccess, profile) =>
                {
                    if (userDataSuccess)
                    {
                        GlobalAppData.instance.playerProfile = profile;
                        UIManager.instance.RefreshHeader();
                    }
                });
            }
            else
            {
                ShowPurchasedFailedPopup();
            }       
        }
        else
        {
            ShowPurchasedFailedPopup();
        }
    }

    void BundlePurchaseCallback(bool bSuccess, int hcAmount, string result)
    {
        if (bSuccess)
        {   
            luckyBoxInfo boxInfo = new luckyBoxInfo 
            { 
                sc = 0, 
                hc = hcAmount, 
                luckyBoxName = "credit_box",
                luckyBoxID = "lbi_10_1",
                cards = new luckyBoxCardInfo[0],
                slotType = LuckyBox.SlotType.Credit
            };

            LuckyBoxProvider.Instance.HideUIDelegate = delegate { 
                UIManager.instance.SetCameraActivationState(false);
            };
            LuckyBoxProvider.Instance.ShowUIDelegate = delegate { 
                UIManager.instance.SetCameraActivationState(true);
            };

            LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () => {
                
                GlobalAppData.instance.GetBackendManager().GetUserData((success, profile) => {
                    var globalAppData = GlobalAppData.instance;
                    if (success)
                    {
                        globalAppData.playerProfile = profile;
                        
                        UIManager.instance.UpdateHeaderHC(hcAmount);
                    }
                    Debug.Log("[SSLog] UpdateHeaderHC after IAP");
                });
            });
        }

        // Cleared whether or not the purchase succeeded, so the player can try again.
        isRunningIAP = false;
    }

    void iapPurchaseCallback(bool bSuccess, int hcAmount, string result)
    {
        if (bSuccess)
        { 
            // The box ID adds the current arena level to "lbi_ftb_"; showFirstTimeBuyerBox
            // receives the result.
            LuckyBoxProvider.Instance.OpenLuckyBox(
                BackendManager.Instance, 
                LuckyBox.SlotType.FirstTimeBuyer, 
                "lbi_ftb_" + GlobalAppData.instance.getArenaLevel().ToString(), 
                0, 
                0, 
                showFirstTimeBuyerBox,
                -1
            );
        }

        // Also reached from StoreDataCallback with a pending token, where it clears the flag
        // though no purchase was running.
        isRunningIAP = false;
    }

    void showFirstTimeBuyerBox(luckyBoxInfo boxInfo)
    {
        // A null box info ends the flow quietly, with no popup and no profile refresh.
        if (boxInfo == null)
        {
            return;
        }

        LuckyBoxProvider.Instance.HideUIDelegate = delegate { 
                UIManager.instance.SetCameraActivationState(false);
            };
        LuckyBoxProvider.Instance.ShowUIDelegate = delegate { 
            UIManager.instance.SetCameraActivationState(true);
        };

        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () => {
            
            // After the box is shown, the pack is hidden, the profile is reloaded and the store
            // repopulated, so first-time-buyer items no longer appear.
            firstTimeBuyerPackHandler.Hide();
            GlobalAppData.instance.GetBackendManager().GetUserData((success, profile) => {
                    var globalAppData = GlobalAppData.instance;
                    if (success)
                    {
                        globalAppData.playerProfile = profile;            
                        UIManager.instance.ReInitialiseDeckScreen();
                        OnScreenActivate();
                        UIManager.instance.UpdateHeaderHC((int)globalAppData.playerProfile.hardCurrency);
                        UIManager.instance.UpdateHeaderSC((int)globalAppData.playerProfile.softCurrency);
                    }
                    Debug.Log("[SSLog] UpdateHeaderHC after IAP");
                });
        });
    }

    public void FirstTimeBuyerButtonClicked()
    {
        PurchaseBundle(firstTimeBuyerData);
    }

    int getCurrentPrize(StoreCardData storeItem)
    {
        // Price = cost × (1 + factor × bought count). For example, cost 10, factor 0.25 and one
        // prior purchase give 12.5, returned as 13. Adding 0.5 before truncation rounds halves up
        // for non-negative prices.
        float prize = 0f;
        int counter = 0;
        if (StoreStatus.Current.cardPurchases != null && StoreStatus.Current.cardPurchases.ContainsKey(storeItem.id))
        {
            counter = StoreStatus.Current.cardPurchases[storeItem.id];
        }
        
        prize = storeItem.cost + GlobalAppData.instance.globalVariableDictionary.cardPrizeIncreaseFaktor() * storeItem.cost * counter;

        // Besides returning the price, this updates the item's remaining count, bought count and
        // cost for all remaining cards.
        storeItem.remainingCards = storeItem.maxPurchaseAmount - counter;
        storeItem.cardsBoughtAmount = counter;
        Debug.Log("Set Cards Bought Amount: " + counter);
        getPrizeForRemainingCards(storeItem);

        return (int)(prize + 0.5f);
    }

    int getPrizeForRemainingCards(StoreCardData storeItem)
    {
        float prize = 0f;
        // Sums the price of each remaining purchase at its own count. For example, cost 10, factor
        // 0.25, max 3 and 1 bought give 12.5 + 15 = 27.5, stored as 28.
        for (int i = storeItem.cardsBoughtAmount; i < storeItem.maxPurchaseAmount; i++)
        {
            prize += storeItem.cost + GlobalAppData.instance.globalVariableDictionary.cardPrizeIncreaseFaktor() * storeItem.cost * i;
        }
        storeItem.costForRemainingCards = (int)(prize + 0.5f);
        return storeItem.costForRemainingCards;
    }

    void PurchaseCard(StoreCardData storeItem)
    {
        storeItem.currentCost = getCurrentPrize(storeItem);
        purchaseConfirmPopup.Initialise(storeItem, PurchaseCardsConfirm);
        // Set after the popup opens, but before the player can confirm, so the confirm path can
        // refresh this card.
        purchasedCard = storeItem.number;
    }

    void PurchaseCards(StoreCardData storeItem)
    {
        purchaseConfirmPopup.Initialise(storeItem, PurchaseCardsConfirm);
        // Resetting to -1 makes CardPurchaseCallback skip reopening the popup and refreshing a
        // single card.
        purchasedCard = -1;
    }

    void PurchaseCardOffer(StoreCardData storeItem)
    {
        purchaseConfirmPopup.Initialise(storeItem, PurchaseCardsConfirm);
    }

    void PurchaseCardsConfirm(StoreItemData item, bool multiple)
    {
        StoreCardData card = (StoreCardData)item;

        // Offers are identified by a nonempty offerID and need enough of their own currency.
        // Regular cards are always paid in soft currency below.
        if ((!string.IsNullOrEmpty(card.offerID) && card.currencyCode == CurrencyType.SoftCurrency && GlobalAppData.instance.playerProfile.softCurrency >= card.cost)
            || (!string.IsNullOrEmpty(card.offerID) && card.currencyCode == CurrencyType.HardCurrency && GlobalAppData.instance.playerProfile.hardCurrency >= card.cost)
        )
        {
            BackendManager.Instance.BuySpecialOffer(card.offerID, CardOfferSuccessCallback, ShowPurchasedFailedPopup);
        }
        else if (multiple && GlobalAppData.instance.playerProfile.softCurrency >= (int)card.costForRemainingCards)
        {
            UIManager.instance.ToggleScreenOverlay(true);
            GlobalAppData.instance.PurchaseStoreCards(card, CardPurchaseCallback, card.remainingCards);
        }
        else if (!multiple && string.IsNullOrEmpty(card.offerID) && GlobalAppData.instance.playerProfile.softCurrency >= (int)card.currentCost)
        {
            GlobalAppData.instance.PurchaseStoreCards(card, CardPurchaseCallback, 1);
            // The local count rises right after the request, so the next price shown already
            // includes this purchase.
            increaseCardPurchasedAmount(card);
        }
        else
        {
            PopupData popupData = new PopupData();
            popupData.bCancel = false;
            popupData.headerText = errorMessageHeader.localisedString;
            popupData.bodyText = errorMessageNotEnoughCurrency.localisedString;
            popupData.callback = null;

            UIManager.instance.ShowPopup(popupData);
        }
    }

    void increaseCardPurchasedAmount(StoreCardData storeItem)
    {
        // The dictionary is created on first use, and each card ID gets an entry starting at 0
        // before it is incremented.
        if (StoreStatus.Current.cardPurchases == null)
        {
            StoreStatus.Current.cardPurchases = new Dictionary<string, int>();
        }

        if ( !StoreStatus.Current.cardPurchases.ContainsKey(storeItem.id))
        {
            StoreStatus.Current.cardPurchases.Add(storeItem.id, 0);
        }
        StoreStatus.Current.cardPurchases[storeItem.id] += 1;
        
        // Re-prices the card at purchasedCard in data.cards, as set by PurchaseCard.
        storeItem.currentCost = getCurrentPrize(data.cards[purchasedCard]);
    }

    void CardOfferSuccessCallback()
    {
        LuckBoxDisplayCallback();
        purchaseConfirmPopup.gameObject.SetActive(false);
        // Rebuilding the scroller lets the bought offer disappear, because it is now in
        // BoughtSpecialOffers.
        PopulateCardScroller();
    }

    void CardPurchaseCallback(bool bSuccess, StoreData data)
    {
        UIManager.instance.ToggleScreenOverlay(false);

        if (bSuccess)
        {
            // The server's store data replaces the local copy before the purchased card is
            // re-priced.
            this.data = data;
            if (purchasedCard >= 0)
            {
                data.cards[purchasedCard].number = purchasedCard;
                getCurrentPrize(data.cards[purchasedCard]);
                // Reopens the confirmation popup for the same card at its new price, so the player
                // can buy again.
                PurchaseCard(data.cards[purchasedCard]);
                refreshCardhandler(storeCardHandlers[purchasedCard],data.cards[purchasedCard], purchasedCard);
            }

            UIManager.instance.ReInitialiseDeckScreen();
        }
        else
        {
            ShowPurchasedFailedPopup();
        }
    }

    void ShowPurchasedFailedPopup()
    {
        PopupData popupData = new PopupData();
        popupData.bCancel = false;
        popupData.headerText = errorMessageHeader.localisedString;
        popupData.bodyText = errorMessagePurchaseFail.localisedString;
        popupData.callback = null;

        UIManager.instance.ShowPopup(popupData);
    }

    void PurchaseCrate(StoreCrateData crate)
    {
        purchaseConfirmPopup.Initialise(crate, PurchaseCrateConfirm);
    }
    
    void ShowNotEnoughHCPopup()
    {
        PopupData popupData = new PopupData();
        popupData.bCancel = false;
        popupData.headerText = errorMessageHeader.localisedString;
        popupData.bodyText = errorMessageNotEnoughCurrency.localisedString;
        
        messagePopup.Initialise(popupData, 
            () => 
            {
                messagePopup.gameObject.SetActive(false);
            }
        );
            
        messagePopup.gameObject.SetActive(true); 
    }

    bool HasEnoughCurrency(StoreCrateData crateData)
    {
        int playerCurrency = 0;
        ProfileData profile = GlobalAppData.instance.playerProfile;
        switch (crateData.currencyCode)
        {
            case CurrencyType.HardCurrency:
                playerCurrency = profile.hardCurrency;
                break;
            case CurrencyType.SoftCurrency:
                playerCurrency = profile.softCurrency;
                break;
        }

        // Currency codes other than hard and soft count as 0 owned, so they pass only when the
        // cost is 0 or less.
        return playerCurrency >= crateData.cost;
    }

    void PurchaseCrateConfirm(StoreItemData crate)
    {
        StoreCrateData crateData = (StoreCrateData) crate;
        if (HasEnoughCurrency(crateData))
        {
            // The screen overlay stays on until CratePurchaseCallback turns it off.
            UIManager.instance.ToggleScreenOverlay(true);
            GlobalAppData.instance.PurchaseStoreCrate(crateData, CratePurchaseCallback);
        }
        else
        {
            PopupData popupData = new PopupData();
            popupData.bCancel = false;
            popupData.headerText = errorMessageHeader.localisedString;
            popupData.bodyText = errorMessageNotEnoughCurrency.localisedString;
            popupData.callback = null;

            UIManager.instance.ShowPopup(popupData);
        }
    }
    
    void CratePurchaseCallback(luckyBoxInfo data)
    {
        UIManager.instance.ToggleScreenOverlay(false);

        // A null box info means the purchase failed, so the failure popup is shown instead of a
        // box.
        if (data == null)
        {
            PopupData popupData = new PopupData();
            popupData.bCancel = false;
            popupData.headerText = errorMessageHeader.localisedString;
            popupData.bodyText = errorMessagePurchaseFail.localisedString;
            popupData.callback = null;

            UIManager.instance.ShowPopup(popupData);
        }
        else
        {
            LuckyBoxProvider.Instance.HideUIDelegate = delegate { 
                UIManager.instance.SetCameraActivationState(false);
            };
            LuckyBoxProvider.Instance.ShowUIDelegate = delegate { 
                UIManager.instance.SetCameraActivationState(true);
            };

            LuckyBoxProvider.Instance.ShowLuckyBoxAsync(data, LuckBoxDisplayCallback);
        }
    }

    void LuckBoxDisplayCallback()
    {
        // The profile fetch runs asynchronously. The deck screen and the full store reload below
        // start without waiting for it.
        GlobalAppData.instance.GetBackendManager().GetUserData((success, profile) => {
            var globalAppData = GlobalAppData.instance;
            if (success)
            {
                globalAppData.playerProfile = profile;
                UIManager.instance.RefreshHeader();
            }
        });
        UIManager.instance.ReInitialiseDeckScreen();
        Initialise();
    }

    public void getTimeUntilCardStoreReset()
    {
        // Skips the update while no GlobalAppData instance exists.
        if(GlobalAppData.instance){
            remainingTimeTF.text = GlobalAppData.instance.GetRemainingDayTimeString();
        }
    }
}
