/*
 * Drives the tutorial menu. On Awake it picks the phase that matches how many tutorial missions
 * the player has stats for, opens the campaign map and begins that phase. Button and card presses
 * are forwarded to the current phase, which clears itself through the end-of-phase callback. The
 * current phase is static so other components can ask whether a phase is running.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialUIManager : MonoBehaviour {

    [SerializeField] private GameObject campaignMapElements;
    [SerializeField] private GameObject menuScreenRoot;

    [SerializeField] private DeckScreenHandler deckScreen;

    [SerializeField] private TutorialPhaseHandler[] tutorialPhases;
    /// <summary>
    /// Static so bTutorialPhaseActive can be queried without an instance; null means no phase is
    /// running.
    /// </summary>
    private static TutorialPhaseHandler currentTutorialPhase;
    private int tutorialMissionsIndex;

    [SerializeField] private CampaingMapUIHandler mapHandler;

    private void Awake()
    {
        GetActivePhase();

        GoToCampaignMap();

        if (currentTutorialPhase != null)
        {
            currentTutorialPhase.Begin(OnEndOfPhase);
        }
    }

    private void Start ()
    {
        GameManager.Instance.FireOnMenuLoaded();
    }

    /// <summary>
    /// Shows the map and hides the menu screen root; GoToDeckScreen does the reverse and
    /// initialises the deck screen.
    /// </summary>
    public void GoToCampaignMap()
    {
        campaignMapElements.SetActive(true);
        menuScreenRoot.SetActive(false);
        mapHandler.OnReturnFromDeck();
    }

    public void GoToDeckScreen()
    {
        campaignMapElements.SetActive(false);
        menuScreenRoot.gameObject.SetActive(true);
        deckScreen.Initialise();
    }

    private void GetActivePhase()
    {
        List<missionData> missions = GlobalAppData.instance.RequestCampaignMission(0, 0);
        // Starts at -1 so the count becomes a zero-based index: stats for three missions give 2
        // and select the phase whose index is 2, while no stats leave -1 and no phase.
        tutorialMissionsIndex = -1;

        foreach (missionData mission in missions)
        {
            if(GlobalAppData.instance.playerProfile.campaignMissionStats.ContainsKey(mission.uniqueID))
            {
                tutorialMissionsIndex++;
            }
        }

        currentTutorialPhase = null;

        if (tutorialMissionsIndex < 0)
        {
            Debug.LogWarning("INDEX IS OUT OF BOUNDS");
        }
        else
        {
            foreach (TutorialPhaseHandler phase in tutorialPhases)
            {
                if (tutorialMissionsIndex == phase.index)
                {
                    currentTutorialPhase = phase;
                    break;
                }
            }
        }
    }

    private void OnEndOfPhase()
    {
        Debug.LogWarning("END OF CURRENT NUF PHASE");
        currentTutorialPhase = null;
    }

    public void OnTutorialButtonPressed(string id)
    {
        if (currentTutorialPhase != null)
        {
            currentTutorialPhase.Progress(id);
        }
    }

    public void OnTutorialCardPressed(int index)
    {
        if (currentTutorialPhase != null)
        {
            currentTutorialPhase.ProgressFromCardClick(index);
        }
    }

    public void OnTutorialCardPressed(string id)
    {
        if (currentTutorialPhase != null)
        {
            currentTutorialPhase.ProgressFromCardClick(id);
        }
    }

    public static bool bTutorialPhaseActive()
    {
        return currentTutorialPhase != null;
    }

    public void ReinitialiseDeckScreen()
    {
        deckScreen.Initialise();
    }
}
