/*
 * Fills one achievement row from an AchievementInfo and runs its reward claim. Initialise stores
 * the info and the owning popup, then Setup writes the icon, texts, progress, rewards, medals and
 * state widgets from CurrentData. A claim hides the row's controls, blocks UI input and asks the
 * collector handler to collect the current step. On success the row is rebuilt from freshly
 * computed info once the player profile has reloaded; on failure the controls come back from the
 * unchanged info. The Show properties read CurrentData, so it must be set before any of them is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Com.Solnolio.Karma;

public class AchievementDisplayHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Image icon = null;
    [SerializeField]
    private Text nameTF = null;
    [SerializeField]
    private Text descriptionTF = null;

    [SerializeField]
    private GameObject ProgressBarGO = null;
    [SerializeField]
    private Image ProgressBarForeground = null;
    [SerializeField]
    private Text ProgressStatusText = null;

    [SerializeField]
    private GameObject ClaimButtonGO = null;
    [SerializeField]
    private List<MedalsGOMapping> MedalsPerLevelMapping = null;
    [SerializeField]
    private GameObject CompletedGO = null;

    [SerializeField]
    private Text RewardHCAmount = null;
    [SerializeField]
    private Text RewardXPAmount = null;
    [SerializeField]
    private GameObject RewardGroupGO = null;

    [SerializeField]
    private GameObject LoadingSpinner = null;

    [SerializeField]
    private Transform HCpos;
    [SerializeField]
    private Transform XPpos;

    private AchievementInfo CurrentData;
    private AchievementPopupHandler Handler;
    #endregion

    #region Properties
    /// <summary>
    /// Together with ShowClaimButton and ShowCompleteText, exactly one of the three state widgets
    /// is shown for any combination of CanCollect and Completed.
    /// </summary>
    private bool ShowProgressBar
    {
        get { return !CurrentData.CanCollect && !CurrentData.Completed; }
    }

    private bool ShowClaimButton
    {
        get { return CurrentData.CanCollect && !CurrentData.Completed; }
    }

    private bool ShowCompleteText
    {
        get { return CurrentData.Completed; }
    }

    private bool ShowRewards
    {
        get { return !CurrentData.Completed; }
    }
    #endregion


    #region Life Time
    public void Initialise(AchievementPopupHandler handler, AchievementInfo data)
    {
        CurrentData = data;
        Handler = handler;
        Setup();
    }
    #endregion

    private void SetupForData(AchievementInfo data)
    {
        CurrentData = data;
        Setup();
    }

    /// <summary>
    /// Rebuilds every widget from CurrentData; it runs on first display and again through
    /// SetupForData after each claim reply.
    /// </summary>
    private void Setup()
    {
        icon.sprite = GlobalAppData.instance.GetIconAtFolder("AchievementIcons", CurrentData.IconID);
        nameTF.text = CurrentData.Name;
        descriptionTF.text = CurrentData.Description;
        // Also clears the spinner that OnCollectRewardClicked turns on.
        LoadingSpinner.SetActive(false);

        ProgressBarForeground.fillAmount = CurrentData.ProgressNormalized;
        // Gives text such as "3 / 10".
        ProgressStatusText.text = CurrentData.CurrentProrgess + " / " + CurrentData.ProgressTarget;

        RewardGroupGO.SetActive(ShowRewards);
        RewardHCAmount.text = CurrentData.RewardHCAmount.ToString();
        RewardXPAmount.text = CurrentData.RewardXPAmount.ToString();

        // CurrentStep indexes MedalsPerLevelMapping and must be below its Count; a completed
        // achievement uses the last entry whatever its step.
        int currentMedalIndex = CurrentData.CurrentStep;
        if (CurrentData.Completed)
            currentMedalIndex = MedalsPerLevelMapping.Count - 1;

        // The last entry's objects are switched off first and the chosen entry's are then switched
        // on. With three entries and CurrentStep 1, entry 2's medals go off and entry 1's come on;
        // a completed row turns entry 2's off and back on.
        foreach (GameObject GO in MedalsPerLevelMapping[MedalsPerLevelMapping.Count - 1].MedalGOs)
        {
            GO.SetActive(false); // Use this as defualt state
        }
        foreach (GameObject GO in MedalsPerLevelMapping[currentMedalIndex].MedalGOs)
        {
            GO.SetActive(true);
        }

        ProgressBarGO.SetActive(ShowProgressBar);
        ClaimButtonGO.SetActive(ShowClaimButton);
        CompletedGO.SetActive(ShowCompleteText);
    }

    public void OnCollectRewardClicked()
    {
        // The row and all UI input stay blocked until one of the two callbacks below runs.
        LoadingSpinner.SetActive(true);
        ProgressBarGO.SetActive(false);
        ClaimButtonGO.SetActive(false);
        RewardGroupGO.SetActive(false);
        Handler.SetInteractable(false);
        UIManager.instance.SetUIInteractionState(false);

        // The first callback runs when the collect succeeds, the second when it fails.
        AchievementDataCollectorHandler.Instance.CollectStepForElement(CurrentData.TrackedElement, CurrentData.CurrentStep, 
            () =>
        {
            // Records the collected step before the info is recomputed, so
            // GetAchievementInfoForElement sees it.
            AchievementDataCollectorHandler.Instance.SetCollectStepForElement(CurrentData.TrackedElement, CurrentData.CurrentStep);

            // Looks up the achievement definition by tracked element so the info for the next step
            // can be built.
            achievementData data = GlobalAppData.instance.achievementDataList.Find(x => x.trackedElement == CurrentData.TrackedElement);
            AchievementInfo updatedData = AchievementDataCollectorHandler.Instance.GetAchievementInfoForElement(data);
            Handler.SetInteractable(false);
            // SetupForData only runs inside this reply, so the row keeps its hidden state until
            // the profile request returns.
            GlobalAppData.instance.GetBackendManager().GetUserData((bool success, ProfileData profile) => {
                if (success)
                {
                    GlobalAppData.instance.playerProfile = profile;
                    UIManager.instance.RefreshHeader();
                    Handler.ShowAchievementIndicator();
                    // Input is turned back on once the profile reload returns, whether or not it
                    // succeeds.
                    UIManager.instance.SetUIInteractionState(true);
                    UIManager.instance.SetCameraActivationState(true);
                    var claimedXP = CurrentData.RewardXPAmount;
                    var claimedHC = CurrentData.RewardHCAmount;
                    SetupForData(updatedData);

                    // The reward is read before SetupForData, so it comes from the achievement
                    // info just claimed rather than the updated one.
                    UIManager.instance.GiveHeaderXP(claimedXP, XPpos.position);
                    UIManager.instance.GiveHeaderHC(claimedHC, HCpos.position);
                }
                else
                {
                    UIManager.instance.SetUIInteractionState(true);
                    UIManager.instance.SetCameraActivationState(true);
                    SetupForData(updatedData);
                }
            });
        },
        () => {
            // CurrentData is unchanged here, so the Show properties bring back the same progress
            // or claim controls as before the click.
            LoadingSpinner.SetActive(false);
            ProgressBarGO.SetActive(ShowProgressBar);
            ClaimButtonGO.SetActive(ShowClaimButton);
            RewardGroupGO.SetActive(ShowRewards);
            Handler.SetInteractable(true);
            UIManager.instance.SetUIInteractionState(true);
        });
    }
}
