/*
 * Emblem picker that rebuilds one button per entry in ClanBadges each time it opens. It passes the
 * clicked index to the caller's callback and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ClanIconSelectPopup : MonoBehaviour {
    [SerializeField]
    private Transform scrollerContent;
    [SerializeField]
    private ClanEmblemDisplayItem prefab;
    private Action<int> callback;

    public void Initialise(Action<int> callback)
    {
        this.callback = callback;
        PopulateScroller();
    }

    /// <summary>
    /// Existing items are destroyed first so repeated opens don't stack duplicates.
    /// </summary>
    private void PopulateScroller()
    {
        int childCount = scrollerContent.childCount;
        if (childCount > 0)
        {
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(scrollerContent.GetChild(i).gameObject);
            }
        }
        int badgeCount = GlobalAppData.instance.ClanBadges.Count;
        for (int i = 0; i < badgeCount; i++)
        {
            ClanEmblemDisplayItem item = Instantiate(prefab);
            item.Initialise(i, OnEmblemSelect);
            item.gameObject.transform.position = Vector3.zero;
            // SetParent without a second argument keeps the world position and scale, so
            // localScale is reset to 1 afterwards to undo any scaling from the parent.
            item.gameObject.transform.SetParent(scrollerContent);
            item.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    private void OnEmblemSelect(int index)
    {
        if(callback != null)
        {
            callback(index);
        }
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
