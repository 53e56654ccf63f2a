/*
 * Runs when play comes back from a match and either restarts the arena or records play statistics,
 * grants lucky box rewards and moves on to the next menu. Start picks the path and launches a
 * coroutine. For PvP that coroutine runs the multiplayer box check; otherwise, on a win, it saves
 * campaign progress and shows a box for the newly reached scores. After the box step it uploads
 * the profile. On success it copies the match config into the Last* fields, cleans up and calls
 * ReturnToMenu, which reads those fields to choose the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReturnFromMatchHandler : MonoBehaviour
{
    public Camera MainCamera;
    /// <summary>
    /// Created in Start on the non-restart path; Co_GetRewardAndShowBox uses it to build the box
    /// contents.
    /// </summary>
    private SinglePlayerMissionReward RewardGetter;
    /// <summary>
    /// Campaign points for the mission before this match's result is saved; Co_GetRewardAndShowBox
    /// compares it with the saved value to find new scores.
    /// </summary>
    private int PreviousBattlePoints;

    // We store data from last played match here because current match config is cleared when reaching this scene.
    private MatchMode LastMatchMode;
    private MatchType LastMatchType;
    private string LastMatchMissionId;

    /// <summary>
    /// True only when the campaign stats contain the tutorial-complete mission id; a null stats
    /// dictionary counts as not finished.
    /// </summary>
    bool DEBUG_TutorialFinished {
        get {
            string tutorial_mission_id = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
            Dictionary<string, int> mission_stats = GlobalAppData.instance.playerProfile.campaignMissionStats;
            return mission_stats != null ? mission_stats.ContainsKey(tutorial_mission_id) : false;
        }
    }

    public void Start() {
        // Check if we need to restart
        if (GameManager.Instance.Restart) {
            // Restart path: the flag is cleared so the next return takes the normal path, and all
            // stats and rewards are skipped.
            GameManager.Instance.Restart = false;
            GameManager.Instance.PlayerInMatchCount = 0;
            GameManager.Instance.LoadArena(true);
        }
        else {
            // Increment player game play experience counters by one
            if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
            {
                if (PlayerDataCollectorHandler.Instance)
                {
                    PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numMultiplayerMatchesPlayed");
                }

                // A PvP win adds one to the streak and a loss resets it to 0.
                if (GameManager.Instance.LastMatchResult.PlayerWon)
                {
                    if (AchievementDataCollectorHandler.Instance)
                    {
                        AchievementDataCollectorHandler.Instance.IncrementValueOfEntry("MatchesWonInStreak");
                    }

                    if (PlayerDataCollectorHandler.Instance)
                    {
                        PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numMultiplayerMatchesWon");
                    }
                }
                else
                {
                    if (AchievementDataCollectorHandler.Instance)
                    {
                        AchievementDataCollectorHandler.Instance.SetValueForElement("MatchesWonInStreak", 0);
                    }
                }
            }
            else if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.SinglePlayer)
            {
                if (PlayerDataCollectorHandler.Instance)
                {
                    PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numSinglePlayerMatchesPlayed");
                }

                // A mission counts as completed whenever any battle points were earned, whatever
                // PlayerWon says.
                if (GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints > 0)
                {
                    if (PlayerDataCollectorHandler.Instance)
                    {
                        PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numSinglePlayerMissionsCompleted");
                    }
                }
            }

            // Update backend with the collected data.
            if (AchievementDataCollectorHandler.Instance)
            {
                AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
            }

            // Create the instance of the reward getter
            this.RewardGetter = new SinglePlayerMissionReward();

            // The coroutine started below still reads CurrentMatchConfig and LastMatchResult, so
            // both must be set when it runs.
            GameManager.Instance.HandleReturnedFromMatch();

            StartCoroutine(StartCollectRewardAndGoToMenu());
        }
    }

    /// <summary>
    /// Every branch reaches the profile upload, but only a non-PvP win saves progress and shows a
    /// reward box.
    /// </summary>
    IEnumerator StartCollectRewardAndGoToMenu() {
        if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP) {
            yield return Co_CollectBoxForPlayer();
        }
        else {
            string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
            int oldPoints = GlobalAppData.instance.GetCurrentCampaignProgress(missionId);
            // Saved before UpdatePlayerCampaignProgress so the reward step can tell which scores
            // are new.
            PreviousBattlePoints = oldPoints;
            int points = GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints;

            if(GameManager.Instance.LastMatchResult.PlayerWon) {
                yield return GlobalAppData.instance.UpdatePlayerCampaignProgress(missionId, points);
                yield return Co_GetRewardAndShowBox();
            }
        }

        // Call update backend here. Should fix occasional undefined LuckyBox errors.
        // There were cases where update was called even before the box result was received, and the results were then overwritten
        // And I can't make it wait for the box because one of the lucky boxes might never open.
        BackendManager.Instance.UpdateUserData(GlobalAppData.instance.playerProfile, (bool success) => {
             // The Last* fields are filled before AfterMatchCleanup so ReturnToMenu can still pick
             // the menu for this match; a failed upload throws inside the callback, and
             // ReturnToMenu is never called.
             if (success) {
                 // Store data from last played match
                 MatchConfig config = GameManager.Instance.CurrentMatchConfig;
                 LastMatchMode = config.MatchMode;
                 LastMatchMissionId = config.MissionId;
                 LastMatchType = config.MatchType;

                 GameManager.Instance.AfterMatchCleanup();
                 ReturnToMenu();
             }
             else {
                 throw new System.Exception($"{nameof(ReturnFromMatchHandler)}: Error while uploading new user data.");
             }
         });
    }

    /// <summary>
    /// Shows one lucky box holding a reward for each score step gained. Scores run from 1 to 3:
    /// with 1 point before and 3 after, the loop visits 3 and then 2, mapping reward3 to 3 and
    /// reward2 to 2. With no gain the dictionary stays empty, done stays true and the wait passes
    /// at once.
    /// </summary>
    IEnumerator Co_GetRewardAndShowBox() {
        luckyBoxInfo boxInfo = LuckyBoxProvider.GetEmptyBoxInfo();

        string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
        missionData missionData = GlobalAppData.instance.missionDataDictionary[missionId];

        int missionOldPoints = PreviousBattlePoints;
        int missionNewPoints = GlobalAppData.instance.GetCurrentCampaignProgress(missionId);
        
        bool done = true;
        Dictionary<string, int> pointsPerReward = new Dictionary<string, int>();

        // Tally up rewards and scores
        for(int i = missionNewPoints; i > missionOldPoints; --i) {
            string reward = GetRewardIdForScoreForMission(i, missionData);
            // Each reward id is paired with the score that unlocked it.
            pointsPerReward.Add(reward, i);
        }

        // Give rewards
        if(pointsPerReward.Count > 0) {
            done = false;

            // Copy currency values to simulate increase for box (then set back, will be increased after box opening)
            int currentSC = (int)GlobalAppData.instance.playerProfile.softCurrency;
            int currentHC = (int)GlobalAppData.instance.playerProfile.hardCurrency;

            yield return RewardGetter.GetBoxContentForRewards(pointsPerReward, missionId, (luckyBoxInfo resultBoxInfo) => {
                boxInfo = resultBoxInfo;
            });

            // Profile currency is raised by the box amounts before the box is shown; for example,
            // 100 soft currency plus a box with 50 gives 150.
            int newSC = currentSC + boxInfo.sc;
            int newHC = currentHC + boxInfo.hc;

            GlobalAppData.instance.playerProfile.softCurrency = newSC;
            GlobalAppData.instance.playerProfile.hardCurrency = newHC;

            // HideUIDelegate turns the main camera off and ShowUIDelegate turns it back on; both
            // are cleared after the wait below.
            LuckyBoxProvider.Instance.HideUIDelegate = () => {
                MainCamera.gameObject.SetActive(false);
            };
            LuckyBoxProvider.Instance.ShowUIDelegate = () => {
                MainCamera.gameObject.SetActive(true);
            };

            // done becomes true only in the box's completion callback, which the WaitUntil below
            // waits for.
            yield return LuckyBoxProvider.Instance.ShowLuckyBox(boxInfo, ()=> {
                done = true;
            });
        }

        yield return new WaitUntil(() => done == true);

        LuckyBoxProvider.Instance.HideUIDelegate = null;
        LuckyBoxProvider.Instance.ShowUIDelegate = null;
    }

    /// <summary>
    /// Maps a score of 1, 2 or 3 to the mission's matching reward field; any other score throws.
    /// </summary>
    string GetRewardIdForScoreForMission(int index, missionData data) {
        switch(index) {
            case 3:
                return data.reward3;
            case 2:
                return data.reward2;
            case 1:
                return data.reward1;
            default:
                throw new System.Exception($"Unhandled score amount: {index}");
        }
    }

    /// <summary>
    /// Waits only if the box check calls its first callback, which hides the main camera and sets
    /// done to false; the second callback shows the camera and sets done back to true. If the first
    /// callback never runs, done stays true and the wait ends at once.
    /// </summary>
    public IEnumerator Co_CollectBoxForPlayer() {
        bool done = true;
        yield return LuckyBoxProvider.Instance.StartMultiplayerLuckyBoxCheck(() => {
            MainCamera.gameObject.SetActive(false);
            done = false;
        }, () => {
            MainCamera.gameObject.SetActive(true);
            done = true;
        });

        yield return new WaitUntil(() => done == true);

        LuckyBoxProvider.Instance.HideUIDelegate = null;
        LuckyBoxProvider.Instance.ShowUIDelegate = null;
    }

    /// <summary>
    /// An unfinished tutorial leads to the tutorial menu. Otherwise the menu defaults to main,
    /// becomes challenge for a Challenge match, and becomes campaign for a single-player mission
    /// other than the tutorial-complete one. The profile is fetched again first, and navigation
    /// happens only if that succeeds; a failure logs a warning and stays in this scene.
    /// </summary>
    public void ReturnToMenu() {
        if (!DEBUG_TutorialFinished) {
            GameManager.Instance.GoToTutorialMenu();
        }
        else {
            System.Action goToNextMenu = GameManager.Instance.GoToMainMenu;

            // Check match type for next menu
            if (LastMatchType == MatchType.Challenge) {
                goToNextMenu = GameManager.Instance.GoToChallengeMenu;
            }
            else {
                string tutorialCompleteMission = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();

                // Check if match was single player and a mission NOT used for tutorial
                if (LastMatchMode == MatchMode.SinglePlayer && LastMatchMissionId != tutorialCompleteMission) {
                    goToNextMenu = GameManager.Instance.GoToCampaignMenu;
                }
            }

            GlobalAppData.instance.GetBackendManager().GetUserData((bSuccess, profile) =>
            {
                if (bSuccess)
                {
                    GlobalAppData.instance.playerProfile = profile;
                    goToNextMenu();
                }
                else
                {
                    Debug.LogWarning("Error updating profile");
                }
            }
            );
        }
    }
}
