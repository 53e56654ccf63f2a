/*
 * Displays a clan news entry where a member asks for copies of a card. It shows progress text and
 * a fill bar, the local player's own count of that card, and a gift button. The entry's data is
 * the base class's TitledMessage, cast to ClanNewsGiftItem and cached. Pressing gift sends the
 * card through GlobalAppData, raises the local count right away and rebuilds the entry; a
 * successful send with rewards reloads the profile and plays the gains from the unit icon. The
 * entry destroys itself 1.5 seconds after the request reaches its maximum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftItemNewsEntry : NewsEntryHandler
{
    /// <summary>
    /// Cache behind GiftItemData; Initialise clears it so that a newly given message is cast again.
    /// </summary>
    ClanNewsGiftItem _dataInternal = null;

    [SerializeField]
    Image fillbar;
    [SerializeField]
    Text giftProgressTF;
    [SerializeField]
    Button giftButton;
    [SerializeField]
    Image unitIcon;
    [SerializeField]
    Text amountTF;

    /// <summary>
    /// Highest currentAmount this entry has seen across Initialise calls; it is not reset when a
    /// different message is given.
    /// </summary>
    int amountMax = 0;

    public override void Initialise(ITitledMessage item)
    {
        _dataInternal = null;
        base.Initialise(item);
        unitIcon.sprite = GlobalAppData.instance.GetUnitIcon(GiftItemData.itemID);
        amountMax = Mathf.Max(GiftItemData.currentAmount, amountMax);
        // Shows the highest amount seen unless it exceeds maxAmount, in which case the current
        // amount is shown. With max 10, seen 7 and current 5, the text reads "7 / 10".
        int amount = amountMax <= GiftItemData.maxAmount ? amountMax : GiftItemData.currentAmount; 
        giftProgressTF.text = amount.ToString() + " / " + GiftItemData.maxAmount.ToString();
        // The check is for equality, so an amount already past the maximum does not schedule
        // deletion.
        if(GiftItemData.currentAmount == GiftItemData.maxAmount)
        {
            Invoke("DeleteThisEntry", 1.5f);
        }
        // The amounts are cast to float so the fill is a fraction; 3 of 4 gives 0.75, and a
        // maxAmount of 0 gives a non-finite value.
        fillbar.fillAmount = (float)GiftItemData.currentAmount / (float)GiftItemData.maxAmount;

        // The requester cannot gift to their own request, so the button is hidden for them.
        if (GiftItemData.ownerID == GlobalAppData.instance.playerProfile.userID)
        {
            giftButton.gameObject.SetActive(false);
        }
        else
        {
            giftButton.gameObject.SetActive(true);
            giftButton.interactable = false;

            //only enable the button while the request is not yet full
            //and we own a spare copy of a card that can be gifted
            if (GiftItemData.maxAmount > GiftItemData.currentAmount)
            {
                // The button stays disabled unless the player owns more than one copy and
                // IsGiftable accepts the item, so a single copy is not offered.
                Dictionary<string, CardCollectionInfo> myCollection = GlobalAppData.instance.playerProfile.cardCollection;
                if (myCollection.ContainsKey(GiftItemData.itemID) && myCollection[GiftItemData.itemID].owned > 1 && GiftItemData.IsGiftable())
                {
                    giftButton.interactable = true;
                }
            }
        }
        RefreshAmount();
    }

    void DeleteThisEntry()
    {
        Destroy(gameObject);
    }

    void RefreshAmount()
    {
        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(GiftItemData.itemID))
        {
            // With upgrade info the text reads owned/cost, for example "12/20". Without it only
            // the owned count shows, and an unowned card shows "0/0".
            UpgradeInformation uInfo = GlobalAppData.instance.GetUpgradeInfo(GiftItemData.itemID);
            if (uInfo.upgInfo == null)
            {
                amountTF.text = (uInfo.cardInfo.owned).ToString();
            }
            else
            {
                amountTF.text = uInfo.cardInfo.owned + "/" + uInfo.upgInfo.cardCost;
            }
        }
        else
        {
            amountTF.text = "0/0";
        }
    }

    public void OnGiftButtonPress()
    {
        // IncrementAmount runs straight after the request is sent, without waiting for
        // GiftCallback, so the shown progress rises even if the send fails.
        GlobalAppData.instance.SendCardToClanMember(GiftItemData.ownerID, GiftItemData.itemID, GiftCallback);
        IncrementAmount();
    }

    public void IncrementAmount()
    {
        GiftItemData.currentAmount++;
        // Running Initialise again refreshes the progress, the button state and the deletion check
        // for the new amount.
        Initialise(GiftItemData);
    }

    private void GiftCallback(bool bSuccess, string rewardString)
    {
        if(bSuccess)
        {
            AchievementDataCollectorHandler.Instance.IncrementValueOfEntry("CardsDonated");
            AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
            // Rewards are applied only after the profile reload finishes. rewardString is a
            // colon-separated list of reward ids; ids missing from rewardDictionary and types
            // other than sc, hc and xp are skipped.
            if (!string.IsNullOrEmpty(rewardString))
            {
                AlmeliaUtility.ReloadProfile(() =>
                {
                    string[] rewardData = rewardString.Split(':');
                    foreach (string reward in rewardData)
                    {
                        Dictionary<string, rewardData> rewards = GlobalAppData.instance.rewardDictionary;
                        if (rewards.ContainsKey(reward))
                        {
                            rewardData item = rewards[reward];
                            switch (item.type)
                            {
                                case ("sc"):
                                    UIManager.instance.GiveHeaderSC(item.amount, unitIcon.transform.position);
                                    break;
                                case ("hc"):
                                    UIManager.instance.GiveHeaderHC(item.amount, unitIcon.transform.position);
                                    break;
                                case ("xp"):
                                    UIManager.instance.GiveHeaderXP(item.amount, unitIcon.transform.position);
                                    break;
                            }
                        }
                    }
                    RefreshAmount();
                });
            }
        }
        else
        {
            PopupData popup = new PopupData();
            popup.bCancel = false;
            popup.headerText = "ERROR";
            popup.bodyText = "Unable to gift card to clan member, please try again.";
            popup.callback = null;
            UIManager.instance.ShowPopup(popup);
        }
    }

	/// <summary>
	/// Returns null when the message is not a ClanNewsGiftItem.
	/// </summary>
	public string OwnerID()
    {
        if (GiftItemData != null)
        {
            return GiftItemData.ownerID;
        }

        return null;
    }

    /// <summary>
    /// Casts TitledMessage on first read. If the cast fails, this returns null and tries the cast
    /// again on the next read.
    /// </summary>
    public ClanNewsGiftItem GiftItemData
    {
        get
        {
            if(_dataInternal == null)
            {
                _dataInternal = TitledMessage as ClanNewsGiftItem;
            }
            return _dataInternal;
        }
    }
}
