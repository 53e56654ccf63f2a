/*
 * Builds one luckyBoxInfo holding all rewards of a mission. GetBoxContentForRewards adds "sc" and
 * "hc" amounts directly and queues card and box rewards, whose contents the backend draws, in
 * RewardsToCollectFromBackend. Co_CollectAndMergeBackendRewards then works through that queue one
 * request at a time, merging each callback result into the same box info. The callback receives
 * the box info only after every queued request has answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SinglePlayerMissionReward
{
    enum RewardCollectType { CollectCard, CollectBox }
    /// <summary>
    /// Card elements use MissionId and PointAmount, box elements use BoxId and BoxSlotType.
    /// </summary>
    struct RewardCollectElement
    {
        public RewardCollectType RewardType;
        public string MissionId;
        public int PointAmount;

        public string BoxId;
        public LuckyBox.SlotType BoxSlotType;
    }
    /// <summary>
    /// Created lazily when the first backend reward is queued and drained by
    /// Co_CollectAndMergeBackendRewards.
    /// </summary>
    Queue<RewardCollectElement> RewardsToCollectFromBackend;

    /// <summary>
    /// Reward names missing from the reward dictionary, and types not listed in the switch, are
    /// skipped. The values in rewards are used only as point amounts for "card" rewards.
    /// </summary>
    public IEnumerator GetBoxContentForRewards(Dictionary<string, int> rewards, string missionId, System.Action<luckyBoxInfo> callback)
    {
        Dictionary<string, rewardData> rewardDictionary = GlobalAppData.instance.rewardDictionary;
        luckyBoxInfo resultBoxInfo = LuckyBoxProvider.GetEmptyBoxInfo();    // Store rewards of this mission

        bool waitingForBackendRewards = false;
        foreach (string rewardName in rewards.Keys)
        {
            if (rewardDictionary.ContainsKey(rewardName))
            {
                rewardData reward = rewardDictionary[rewardName];
                switch (reward.type)
                {
                    case "sc":
                        resultBoxInfo.sc += reward.amount;
                        break;
                    case "hc":
                        resultBoxInfo.hc += reward.amount;
                        break;
                    case "card":
                        // Id of collected cards is drawn randomly, so has to be collected from the backend first, then merged with currentBoxInfo
                        waitingForBackendRewards = true;
                        AddCollectCardRewardElement(missionId, rewards[rewardName]);
                        break;
                    case "lb":
                        // Cards in box are determined by backend drawing, so same base procedure as case card
                        waitingForBackendRewards = true;
                        AddCollectBoxRewardElement(reward.itemID, LuckyBox.SlotType.Common);
                        break;
                    case "plb":
                        waitingForBackendRewards = true;
                        AddCollectBoxRewardElement(reward.itemID, LuckyBox.SlotType.Predefined);
                        break;
                }
            }
        }

        if (waitingForBackendRewards)
        {
            // Under Unity's coroutine runner, yielding the nested enumerator waits until every
            // queued backend reward is merged.
            yield return Co_CollectAndMergeBackendRewards(resultBoxInfo);
        }
        yield return 0; // Needed on old Unity Monodevelop, because void-coroutine ending on callback registration does not work?

        callback(resultBoxInfo);
    }


    /// <summary>
    /// currentlyCollecting gates requests: it is set before each request and cleared in that
    /// request's callback, and the loop yields a frame at a time until then, so requests run in
    /// queue order and the loop ends only after the last callback.
    /// </summary>
    IEnumerator Co_CollectAndMergeBackendRewards(luckyBoxInfo resultBoxInfo)
    {
        bool currentlyCollecting = false;

        if (RewardsToCollectFromBackend == null || RewardsToCollectFromBackend.Count == 0)
        {
            Debug.LogError("SinglePlayerMissionReward: Started collecting backend rewards but none were defined!");
            yield return 0;
        }
        else
        {
            while (RewardsToCollectFromBackend.Count > 0 || currentlyCollecting)
            {
                if (currentlyCollecting)
                {
                    yield return 0;
                }
                else
                {
                    currentlyCollecting = true;
                    RewardCollectElement rewardElement = RewardsToCollectFromBackend.Dequeue();
                    switch (rewardElement.RewardType)
                    {
                        case RewardCollectType.CollectCard:
                            CollectCardRewardForMissionPoints(rewardElement.MissionId, rewardElement.PointAmount, (Dictionary<string, CardCollectionInfo> cardRewards) =>
                            {
                                AddCardsToBoxInfo(cardRewards, resultBoxInfo);
                                currentlyCollecting = false;
                            });
                            break;
                        case RewardCollectType.CollectBox:
                            OpenLuckyBox(rewardElement.BoxId, rewardElement.BoxSlotType, (luckyBoxInfo receivedBoxInfo) =>
                            {
                                // finally clears the gate even when MergeBoxInfos throws, so the
                                // loop can still finish.
                                try
                                {
                                    MergeBoxInfos(receivedBoxInfo, resultBoxInfo);
                                }
                                finally
                                {
                                    currentlyCollecting = false;
                                }
                            });
                            break;
                        default:
                            Debug.LogError("SinglePlayerMissionReward: Unhandled RewardCollectType: " + rewardElement.RewardType + "! Skipping element.");
                            break;
                    }
                }
            }
        }
    }

    void CollectCardRewardForMissionPoints(string missionId, int rewardPoints, Action<Dictionary<string, CardCollectionInfo>> successCallback)
    {
        BackendManager.Instance.CollectCardRewardsForMissionPoints(missionId, rewardPoints, result =>
        {
            successCallback(result);
        });
    }

    /// <summary>
    /// Throws when the backend returns null; the exception surfaces inside the backend callback.
    /// </summary>
    void MergeBoxInfos(luckyBoxInfo receivedBoxInfo, luckyBoxInfo resultBoxInfo)
    {
        if (receivedBoxInfo != null)
        {
            resultBoxInfo.sc += receivedBoxInfo.sc;
            resultBoxInfo.hc += receivedBoxInfo.hc;

            // Arrays can't grow, so the cards are copied into a list, appended to and written
            // back.
            List<luckyBoxCardInfo> tempList = new List<luckyBoxCardInfo>(resultBoxInfo.cards);
            foreach (luckyBoxCardInfo cardAmount in receivedBoxInfo.cards)
            {
                tempList.Add(cardAmount);
            }
            resultBoxInfo.cards = tempList.ToArray();
            // Each received box name overwrites the previous one, so the last box collected names
            // the result.
            resultBoxInfo.luckyBoxName = receivedBoxInfo.luckyBoxName;
        }
        else throw new System.Exception("Received empty box info!");
    }

    void AddCardsToBoxInfo(Dictionary<string, CardCollectionInfo> cardRewards, luckyBoxInfo resultBoxInfo)
    {
        List<luckyBoxCardInfo> newCardInfos = new List<luckyBoxCardInfo>(resultBoxInfo.cards);
        foreach (string cardId in cardRewards.Keys)
        {
            // Each card becomes an entry with its uniqueID and its owned count as amount.
            luckyBoxCardInfo newCardInfo = new luckyBoxCardInfo() { id = cardRewards[cardId].uniqueID, amount = cardRewards[cardId].owned };
            newCardInfos.Add(newCardInfo);
        }
        resultBoxInfo.cards = newCardInfos.ToArray();
    }

    void OpenLuckyBox(string id, LuckyBox.SlotType type, System.Action<luckyBoxInfo> callback)
    {
        BackendManager bm = GlobalAppData.instance.GetBackendManager();
        
        LuckyBoxProvider.Instance.OpenLuckyBox(bm, type, id, 0, 0, (luckyBoxInfo boxData)  =>
        {
            callback(boxData);
        }, -1);
    }

    void AddCollectBoxRewardElement(string boxId, LuckyBox.SlotType type)
    {
        // Fields that only card elements use get placeholders: an empty mission ID and -1 points.
        AddRewardCollectElementToList(RewardCollectType.CollectBox, boxId, string.Empty, -1, type);
    }

    void AddCollectCardRewardElement(string missionId, int points)
    {
        AddRewardCollectElementToList(RewardCollectType.CollectCard, string.Empty, missionId, points, LuckyBox.SlotType.None);
    }

    void AddRewardCollectElementToList(RewardCollectType rewardType, string boxId, string missionId, int points, LuckyBox.SlotType boxType)
    {
        if (RewardsToCollectFromBackend == null)
            RewardsToCollectFromBackend = new Queue<RewardCollectElement>();

        RewardCollectElement element = new RewardCollectElement()
        {
            RewardType = rewardType,
            BoxId = boxId,                  // Box type
            BoxSlotType = boxType,          // Box type
            MissionId = missionId,          // Card type
            PointAmount = points            // Card type
        };
        RewardsToCollectFromBackend.Enqueue(element);
    }
}
