/*
 * Extends a news entry with a claimable reward: Initialise looks up the reward for the mail's
 * rewardID and sets the claim, claimed, wait and delete controls from the mail's claimed flag.
 * Claiming goes through the backend, which calls back with the reward type; soft currency reloads
 * the profile, loot boxes are opened and shown, and both paths end by setting claimed and calling
 * Initialise again to redraw. The reward field holds the looked-up entry between Initialise and
 * the claim callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedNewsEntryHandler : NewsEntryHandler
{
    MailEntity _dataInternal;
    rewardData reward;

    [SerializeField]
    Image rewardIcon;
    [SerializeField]
    Text rewardAmountTF;
    [SerializeField]
    Button claimButton;
    [SerializeField]
    GameObject claimedDisplay;
    [SerializeField]
    GameObject waitDisplay;

    [SerializeField]
    Button deleteButton;

    public override void Initialise(ITitledMessage news)
    {
        // Clearing the cache makes MailEntityData cast TitledMessage again after base.Initialise,
        // instead of returning the entity from a previous call.
        _dataInternal = null;

        base.Initialise(news);
        
        reward = getRewardBox(MailEntityData.rewardID);
        // Deleting is allowed only after the reward has been claimed.
        deleteButton.interactable = MailEntityData.claimed;

        if (reward != null)
        {
            rewardAmountTF.text = reward.amount.ToString();
            RewardUIConfig rewardConfig = GlobalAppData.instance.getIconAndNameForReward(reward);
            rewardIcon.sprite = rewardConfig.icon;
            claimedDisplay.SetActive(MailEntityData.claimed);
            claimButton.gameObject.SetActive(!MailEntityData.claimed);
            waitDisplay.SetActive(false);
        }
        else
        {
            // With no reward found only a warning is logged; icons, texts and buttons keep their
            // previous state.
            Debug.LogWarning("COULD NOT FIND REWARD: " + MailEntityData.rewardID);
        }
    }

    public void HandleButtonClicked()
    {
        // The wait display replaces the claim button until a callback redraws the entry; the
        // failure action passed to ClaimInboxItem is empty and changes nothing.
        waitDisplay.SetActive(true);
        claimButton.gameObject.SetActive(false);
        BackendManager.Instance.ClaimInboxItem(MailEntityData.GetID(), HandleGivenReward, () => { });
    }

    private void HandleGivenReward(RewardType rewardType, string rewardId)
    {
        switch (rewardType)
        {
            case RewardType.SoftCurrency:
                // The header update, claimed flag and redraw wait for the profile reload to
                // finish, and the header is given reward.amount.
                AlmeliaUtility.ReloadProfile(() =>
                {
                    UIManager.instance.UpdateHeaderSC(reward.amount);
                    MailEntityData.claimed = true;
                    Initialise(MailEntityData);
                });
                break;
            case RewardType.LootBox:
                // The looked-up reward's itemID already carries the arena suffix from
                // getRewardBox; the rewardId from the backend is used only when no reward was
                // found.
                if (reward != null)
                {
                    CollectLootBoxWithId(reward.itemID);
                }
                else
                {
                    CollectLootBoxWithId(rewardId);
                }
                break;
            default:
                // Any other reward type throws instead of marking the mail claimed.
                throw new System.Exception("RewardNewsEntryHandler: Unhandled reward type when claiming inbox reward: " + rewardType.ToString());
        }
    }

    public void DeleteButtonPressed()
    {
        // Marks the mail deleted locally and tells the backend, then destroys this object
        // immediately, within the current frame.
        MailEntityData.deleted = true;
        BackendManager.Instance.DeleteInboxItem(MailEntityData.GetID());
        DestroyImmediate(gameObject);
    }

    private void CollectLootBoxWithId(string rewardId)
    {
        LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Common, rewardId, 0, 0, (luckyBoxInfo boxInfo) => 
        {
            // A null box ends the claim here, leaving the entry unclaimed with its wait display
            // showing.
            if (boxInfo == null)
            {
                return;
            }

            // The provider's hide and show hooks are pointed at the UI camera state before the box
            // is shown.
            LuckyBoxProvider.Instance.HideUIDelegate = () => 
            {
                UIManager.instance.SetCameraActivationState(false);
            };
            LuckyBoxProvider.Instance.ShowUIDelegate = () => 
            {
                UIManager.instance.SetCameraActivationState(true);
            };

            LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () =>
            {
                // After the reveal the mail is marked claimed and redrawn, and the header and deck
                // screen are rebuilt to reflect the new contents.
                MailEntityData.claimed = true;
                Initialise(MailEntityData);

                Debug.Log("RewardNewsEntryHandler: Finished showing rewarded loot of opened box.");

                UIManager.instance.RefreshHeader();
                UIManager.instance.ReInitialiseDeckScreen();
            });
        }, -1);
    }

    /// <summary>
    /// Casts on first read and caches the result; if the message is not a MailEntity the cast gives
    /// null, which is not cached, so the cast repeats on the next read.
    /// </summary>
    MailEntity MailEntityData
    {
        get
        {
            if (_dataInternal == null)
            {
                _dataInternal = TitledMessage as MailEntity;
            }
            return _dataInternal;
        }
    }

    /// <summary>
    /// The ID parameter is unused and the mail's own rewardID is looked up. The arena level is
    /// appended to itemID, or "1" when it is empty. For example, "box_" with level "3" gives
    /// "box_3". A copy of the entry is changed and its useArenaLevel is cleared, so the shared
    /// entry keeps its original values.
    /// </summary>
    rewardData getRewardBox(string ID)
    {
        rewardData reward = GlobalAppData.instance.rewardDictionary.GetValueOrNull(MailEntityData.rewardID);
        if (reward != null && reward.useArenaLevel)
        {
            reward = new rewardData { uniqueID = reward.uniqueID, type = reward.type, itemID = reward.itemID, amount = reward.amount, useArenaLevel = reward.useArenaLevel };
            if (string.IsNullOrEmpty(MailEntityData.arenaLevel))
            {
                reward.useArenaLevel = false;
                reward.itemID += "1";
            }
            else
            {
                reward.useArenaLevel = false;
                reward.itemID += MailEntityData.arenaLevel;
            }
        }
        return reward;
    }
}
