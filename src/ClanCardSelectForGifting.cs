/*
 * Lists the player's giftable cards in a scroller. It returns the chosen unit ID through the
 * callback passed to Initialise, then closes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class ClanCardSelectForGifting : MonoBehaviour {
    private Action<string> callback;
    [SerializeField]
    private Transform cardScrollerContent;
    [SerializeField]
    private CardHandler UnitCardPrefab;

    public void Initialise(Action<string> callback)
    {
        this.callback = callback;
        PopulateScroller();
    }

    /// <summary>
    /// Old tiles are destroyed first so reopening does not duplicate them. A unit is listed only if
    /// it has a non-zero cost, is active, has rarity 0 or 1, and is in the player's collection.
    /// </summary>
    private void PopulateScroller()
    {
        int childCount = cardScrollerContent.transform.childCount;
        if (childCount > 0)
        {
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(cardScrollerContent.transform.GetChild(i).gameObject);
            }
        }
        List<unitData> allUnits = GlobalAppData.instance.units;

        for(int i = 0; i < allUnits.Count; i++)
        {
            unitData unit = allUnits[i];

            if(unit.cost == 0 || !unit.bActive)
            {
                continue;
            }

            if (unit.rarity == 0 || unit.rarity == 1)
            {
                if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
                {
                    CardHandler card = Instantiate(UnitCardPrefab);
                    card.Initialise(unit, OnCardSelect);

                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position under the scroll content.
                    card.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);

                }
            }
            else
            {
                continue;
            }
        }
    }

    /// <summary>
    /// The tile's index argument is ignored; only the unit ID is reported.
    /// </summary>
    private void OnCardSelect(unitData data, int index)
    {
        if (callback != null)
        {
            callback.Invoke(data.uniqueID);
        }
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
