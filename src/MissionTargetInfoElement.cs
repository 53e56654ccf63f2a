using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info panel of the campaign map's selected mission: its name and the button to start it. It
/// only becomes active while a mission is set.
/// </summary>
public class MissionTargetInfoElement : MonoBehaviour
{
    [SerializeField]
    protected GameObject infoRoot;
    [SerializeField]
    protected Text missionNameTF;

    protected bool bActive;

    public missionData Mission { get; private set; }

    public void Setup(missionData mission)
    {
        Mission = mission;
        if (missionNameTF != null && mission != null)
        {
            missionNameTF.text = StringUtility.GetLocalizedString(mission.uniqueID + "_name");
        }
    }

    public virtual void SetActivation(bool newActivationState)
    {
        bActive = newActivationState && Mission != null;
        if (infoRoot != null)
        {
            infoRoot.SetActive(bActive);
        }
    }

    /// <summary>
    /// Button: starts the shown mission.
    /// </summary>
    public void OnStartMissionPressed()
    {
        if (bActive)
        {
            GameManager.Instance.StartCampaignMission(Mission.uniqueID);
        }
    }
}
