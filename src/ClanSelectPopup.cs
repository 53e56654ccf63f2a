/*
 * Lists clans as scroller rows that open a shared info popup, and lets the player search clans by
 * name. Initialise and the backend search callback both rebuild the list through PopulateScroller,
 * and every row is created as joinable with its rank hidden.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ClanSelectPopup : MonoBehaviour
{

    [SerializeField]
    private Transform     contentHolder;

    [SerializeField]
    private ClanScrollerEntry scrollerPrefab;

    [SerializeField]
    private InputField clanSearchField;

    private ClanInfoPopup infoPopupInstance;
    private Action<string>joinClanFunc;

    public void Initialise(List<ClanData> clans, ClanInfoPopup infoPopup, Action<string> joinClanFunc)
    {
        this.infoPopupInstance = infoPopup;
        this.joinClanFunc = joinClanFunc;
        this.PopulateScroller(clans);
    }

    private void PopulateScroller(List<ClanData> clans)
    {
        //Cleanup current entries
        int scrollerChildren = this.contentHolder.childCount;

        // Old rows are destroyed back to front; Destroy is deferred to frame end, so the loop
        // count stays valid.
        if(scrollerChildren > 0)
        {
            for(int i = scrollerChildren - 1; i >= 0; i--)
            {
                GameObject.Destroy(contentHolder.GetChild(i).gameObject);
            }
        }

        foreach (ClanData currentClanItem in clans)
        {
            var scrollerInstance            = GameObject.Instantiate(this.scrollerPrefab);
            scrollerInstance.Initialise(currentClanItem, this.infoPopupInstance, this.joinClanFunc, true, bShowRank: false);

            scrollerInstance.gameObject.transform.position = Vector3.zero;
            scrollerInstance.gameObject.transform.SetParent(this.contentHolder);
            // SetParent keeps world scale, hence the reset to a local scale of 1.
            scrollerInstance.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void OnButtonPress(string cmd)
    {
        switch(cmd)
        {
            case "search":
            {
                this.SearchForClan();
                break;
            }
            case "close":
            {
                this.Close();
                break;
            }
        }
    }

    private void SearchForClan()
    {

        var input = clanSearchField.text;
        bool isValidInput = false;
        // The pattern matches any character outside ASCII letters and digits, so a name is legal
        // only when none appear. Example: Wolves42 passes, while Red Wolves fails because of the
        // space and shows the error popup instead of searching.
        if (!Regex.IsMatch(input, @"[^a-zA-Z0-9]"))
        {
            Debug.Log("LEGAL NAME");
            isValidInput = true;
        }
        else
        {
            Debug.Log("ILLEGAL CHAR");
        }
        // An empty field also passes the pattern, so it goes to the backend as an empty search.
        if (input.Length == 0 || isValidInput)
        {
            var backendManager  = GlobalAppData.instance.GetBackendManager();
            // Results replace the current rows through SearchCallback.
            backendManager.SearchForClanByName(this.clanSearchField.text, this.SearchCallback);
        }
        else
        {
            PopupData data  = new PopupData();
            data.headerText = "ERROR";
            data.bodyText   = "Illegal characters in the clan search field, please try again";
            data.bCancel    = false;
            data.callback   = null;

            UIManager.instance.ShowPopup(data);
        }
    }

    private void SearchCallback(List<ClanData> results)
    {
        this.PopulateScroller(results);
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
    }
}
