/*
 * Form for creating a new clan or editing an existing one, switched by the state that Initialise
 * or InitialiseForEdit sets. The shared "create" button either validates the name and builds a new
 * ClanData, or writes the edited fields back onto the stored ClanData. Either way the result goes
 * to the global app data with the stored bool callback. The emblem button opens the picker, whose
 * callback updates the chosen badge index and preview. UpdateTrophiesNeeded turns a fraction into
 * a trophy requirement.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ClanCreatePopup : MonoBehaviour {
    private enum state
    {
        create,
        edit
    }

    private state currentState;
    [SerializeField]
    private Text headerTF;
    [SerializeField]
    private InputField clanNameIF;
    [SerializeField]
    private InputField clanDescriptionIF;
    [SerializeField]
    private Image ClanEmblem;
    [SerializeField]
    private Text trophiesRequiredTF;
    private int trophiesRequired;

    private int clanEmblemID;
    [SerializeField]
    private ClanIconSelectPopup emblemSelectPopup;

    private Action<bool> callback;

    private ClanData currentData;

    /// <summary>
    /// Upper bound and rounding step for the trophy requirement.
    /// </summary>
    private int maxTrophies = 4000;
    private int stepSize = 200;
    public void Initialise(Action<bool> createClanCallback)
    {
        currentState = state.create;
        headerTF.text = "CREATE";
        callback = createClanCallback;
        trophiesRequiredTF.text = "0";
    }

    /// <summary>
    /// The name is shown but locked, so editing changes only the emblem, the description and the
    /// trophy requirement.
    /// </summary>
    public void InitialiseForEdit(ClanData data, Action<bool> editClanCallback)
    {
        currentState = state.edit;
        currentData = data;
        callback = editClanCallback;
        headerTF.text = "EDIT";
        clanNameIF.text = data.clanName;
        clanNameIF.interactable = false; 
        clanDescriptionIF.text = data.clanDescription;
        clanEmblemID = data.emblemID;
        trophiesRequired = data.minTrophies;
        trophiesRequiredTF.text = trophiesRequired.ToString();
        ClanEmblem.sprite = GlobalAppData.instance.ClanBadges[data.emblemID];
    }

    public void OnButtonPress(string cmd)
    {
        switch (cmd)
        {
            case "close":
                Close();
                break;
            case "create":
                switch (currentState)
                {
                    case state.create:
                        CreateClan();
                        break;
                    case state.edit:
                        SaveChanges();
                        break;
                    default:
                        break;
                }
                break;
            case "emblem":
                ShowEmblemSelection();
                break;
            default:
                break;
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Lerp clamps frac to 0..1, then integer division followed by multiplication rounds down to a
    /// multiple of stepSize. For example, 0.37 gives 1480, and 1480 / 200 = 7, so 7 * 200 = 1400.
    /// </summary>
    public void UpdateTrophiesNeeded(float frac)
    {
        trophiesRequired = Mathf.RoundToInt(Mathf.Lerp(0, maxTrophies, frac));
        trophiesRequired /= stepSize;
        trophiesRequired *= stepSize;
        trophiesRequiredTF.text = trophiesRequired.ToString();
    }

    /// <summary>
    /// The name must be 4 to 20 characters long. The regex matches any character outside a-z, A-Z
    /// and 0-9, so a name like "Red Team" fails on the space. A failed check shows an error popup
    /// and creates nothing.
    /// </summary>
    private void CreateClan()
    {
        bool hasValidName = false;
        if(clanNameIF.text.Length > 3 && clanNameIF.text.Length < 21)
        {
            if (!Regex.IsMatch(clanNameIF.text, "[^a-zA-Z0-9]"))
            {
                Debug.Log("LEGAL NAME");
                hasValidName = true;
            }
            else
            {
                Debug.Log("ILLEGAL CHAR");
                hasValidName = false;
            }
        }
        else
        {
            hasValidName = false;
        }

        if (!hasValidName)
        {
            PopupData popUpData = new PopupData();
            popUpData.bCancel = false;
            popUpData.headerText = "ERROR";
            popUpData.bodyText = "Unable to create clan, Clan name is not valid. Must be between 4 and 20 characters long and only contain alphanumeric characters";
            popUpData.callback = null;

            UIManager.instance.ShowPopup(popUpData);

            return;
        }
        ClanData newClan = new ClanData();
        // Each new clan gets a fresh GUID as its ID and is created public.
        newClan.clanID = Guid.NewGuid().ToString();
        newClan.emblemID = clanEmblemID;
        newClan.clanName = clanNameIF.text;
        newClan.clanDescription = clanDescriptionIF.text;
        newClan.minTrophies = trophiesRequired;
        newClan.isPrivate = false;

        GlobalAppData.instance.CreateClan(newClan, callback);

    }

    /// <summary>
    /// Changes the ClanData passed to InitialiseForEdit in place before sending it.
    /// </summary>
    private void SaveChanges()
    {
        Debug.Log("IN SAVE CHANGES");
        currentData.emblemID = clanEmblemID;
        currentData.clanDescription = clanDescriptionIF.text;
        currentData.minTrophies = trophiesRequired;
        currentData.isPrivate = false;
        GlobalAppData.instance.EditClanInfo(currentData, callback);
    }

    private void ShowEmblemSelection()
    {
        emblemSelectPopup.gameObject.SetActive(true);
        emblemSelectPopup.Initialise(EmblemSelectCallback);
    }

    /// <summary>
    /// index is the position in ClanBadges chosen in the picker.
    /// </summary>
    private void EmblemSelectCallback(int index)
    {
        clanEmblemID = index;
        ClanEmblem.sprite = GlobalAppData.instance.ClanBadges[index];
    }
}
