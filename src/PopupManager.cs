/*
 * Queues popups and shows them one at a time, first in first out, through a single message
 * handler. AddPopup enqueues and only starts showing when nothing is open, and the handler's close
 * callback frees the slot and pulls the next entry. While a popup shows, the overlay is on and
 * objects tagged MenuFX are hidden; they return once the queue is empty.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    [SerializeField]
    GameObject overlay;
    [SerializeField]
    PopupMessageHandler messagePopup;

    List<PopupData> displayList = new List<PopupData>();

    GameObject[] menuFX;

    bool popupOpen;

    public void AddPopup(PopupData data)
    {
        displayList.Add(data);
        // The tagged objects are looked up once, on the first AddPopup, and reused afterwards, so
        // objects tagged later are not included.
        if(menuFX == null)
        {
            menuFX = GameObject.FindGameObjectsWithTag("MenuFX");
        }
        if (!popupOpen)
        {
            AttemptToShowPopup();
        }
    }

    void AttemptToShowPopup()
    {
        if (displayList.Count > 0)
        {
            PopupData data = displayList[0];
            displayList.RemoveAt(0);

            popupOpen = true;
            overlay.SetActive(true);
            showHighlights(false);
            messagePopup.Initialise(data, PopupCloseCallback);
            messagePopup.gameObject.SetActive(true);
        }
        else
        {
            overlay.SetActive(false);
            showHighlights(true);
        }
    }

    public void PopupCloseCallback()
    {
        // Highlights are switched on here and, if another popup is queued, switched straight off
        // again by AttemptToShowPopup.
        showHighlights(true);
        messagePopup.gameObject.SetActive(false);
        popupOpen = false;
        AttemptToShowPopup();
    }

    public void showHighlights(bool bShow)
    {
        foreach(GameObject iter in menuFX)
        {
            iter.SetActive(bShow);
        }
    }
}
