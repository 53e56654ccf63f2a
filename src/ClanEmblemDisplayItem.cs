/*
 * One emblem button in the picker: it shows the badge at its index in ClanBadges and reports that
 * index when clicked.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ClanEmblemDisplayItem : MonoBehaviour {
    [SerializeField]
    private Image iconHolder;
    private int index;
    private Action<int> callback;

    public void Initialise(int index, Action<int> callback)
    {
        this.index = index;
        this.callback = callback;
        iconHolder.sprite = GlobalAppData.instance.ClanBadges[index];
    }

    public void OnClick()
    {
        if(callback != null)
        {
            callback(index);
        }
    }
}
