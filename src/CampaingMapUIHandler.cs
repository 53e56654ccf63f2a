using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign map of one stage (arena and difficulty): each mission has its map target, finished
/// missions show as finished, the first unfinished one is the current target with its info panel
/// and a line from the last finished target, and later ones stay hidden.
/// </summary>
public class CampaingMapUIHandler : MonoBehaviour
{
    [SerializeField]
    private int arenaLevel;
    [SerializeField]
    private int difficulty;
    [SerializeField]
    private List<CampaignMapTargetElement> missionTargets = new List<CampaignMapTargetElement>();
    [SerializeField]
    private MissionTargetInfoElement missionInfo;
    [SerializeField]
    private NextMissionLineHandler nextMissionLine;

    public missionData CurrentMission { get; private set; }

    /// <summary>
    /// Shows the map again in the player's current progress (also on coming back from the deck).
    /// </summary>
    public void OnReturnFromDeck()
    {
        List<missionData> missions = GlobalAppData.instance.RequestCampaignMission(arenaLevel, difficulty);
        Dictionary<string, int> finished = GlobalAppData.instance.playerProfile.campaignMissionStats;

        CurrentMission = null;
        CampaignMapTargetElement lastFinishedTarget = null;
        CampaignMapTargetElement currentTarget = null;

        for (int i = 0; i < missionTargets.Count; i++)
        {
            CampaignMapTargetElement target = missionTargets[i];
            missionData mission = i < missions.Count ? missions[i] : null;
            target.SetSelectionState(false);

            if (mission != null && finished != null && finished.ContainsKey(mission.uniqueID))
            {
                target.SetActivationState(CampaignMapTargetElement.ActivationState.Finished);
                lastFinishedTarget = target;
            }
            else if (mission != null && CurrentMission == null)
            {
                CurrentMission = mission;
                currentTarget = target;
                target.Initialise(mission);
                target.SetActivationState(CampaignMapTargetElement.ActivationState.CurrentTarget);
                target.SetSelectionState(true);
            }
            else
            {
                target.SetActivationState(CampaignMapTargetElement.ActivationState.Hidden);
            }
        }

        if (missionInfo != null)
        {
            missionInfo.Setup(CurrentMission);
            missionInfo.SetActivation(CurrentMission != null);
        }

        if (nextMissionLine != null)
        {
            nextMissionLine.Reset();
            if (lastFinishedTarget != null && currentTarget != null)
            {
                nextMissionLine.Setup(lastFinishedTarget.transform.position, currentTarget.transform.position);
            }
        }
    }
}
