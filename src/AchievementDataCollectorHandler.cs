/*
 * Tracks persistent achievement counters and the step state of each achievement, and keeps them in
 * step with the backend profile and the platform social system. The singleton created in Awake
 * runs Initialise in Start, waits for global app data, then builds one counter per achievement
 * definition with zeroed reached flags and claimed counts. Once the player profile is loaded it
 * replaces those counters with backend values and recomputes which steps are reached, without
 * raising completion events. Later calls to UpdateProrgressTriggers compare counters with step
 * thresholds, raise OnAchievementCompleted for newly reached steps and report every reached step
 * to the social system.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementDataCollectorHandler : DataCollectorHandlerBase, IBackendDataCollectorHandler {
    /// <summary>
    /// Both events start with an empty handler, so they can be invoked without a null check even
    /// when nothing else has subscribed.
    /// </summary>
    public static event Action OnDataCollectedFromBackend = () => { };
    public static event Action<string, int> OnAchievementCompleted = (achievementId, step) => { };


    /// <summary>
    /// Per tracked element, the threshold for each step, in step order; the index into this list is
    /// the step index used throughout the class.
    /// </summary>
    private Dictionary<string, List<int>> AchievementSteps;
    /// <summary>
    /// Per tracked element, one flag per step saying whether the counter currently meets that
    /// step's threshold; each list always has the same length as the matching AchievementSteps
    /// list.
    /// </summary>
    private Dictionary<string, List<bool>> ReachedAchievements;
    /// <summary>
    /// Per tracked element, how many steps have been claimed, so a value of 2 means steps 0 and 1
    /// are claimed.
    /// </summary>
    private Dictionary<string, int> CollectedAchievementSteps;

    public static AchievementDataCollectorHandler Instance;
    public enum ElementType { HighestArena }

    public void Awake() {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);

        Debug.LogWarning("Created AchievementDataCollectorHandler instance.");
    }

    public void Start() {
        Initialise();
    }

    private void OnDestroy() {
        // Removes the analytics handlers that Initialise added, so a destroyed instance leaves no
        // subscriptions on the static events.
        OnDataCollectedFromBackend -= AlmeliaDDNAManager.AchievementDataCollectorHandler_OnDataCollected;
        OnAchievementCompleted -= AlmeliaDDNAManager.AchievementDataCollectorHandler_OnAchievementCompleted;
    }

    public override void Initialise() {
        base.Initialise();

        // Setup needs the achievement definitions, so it is deferred until global data reports
        // ready.
        GlobalAppData.instance.OnDataReady += Setup;

        OnDataCollectedFromBackend += AlmeliaDDNAManager.AchievementDataCollectorHandler_OnDataCollected;
        OnAchievementCompleted += AlmeliaDDNAManager.AchievementDataCollectorHandler_OnAchievementCompleted;
    }

    public void Setup() {
        // Setup unsubscribes itself, so it runs once for each time Initialise subscribed it.
        GlobalAppData.instance.OnDataReady -= Setup;

        Collection = new DataCollection();
        Collection.Setup();

        AchievementSteps = new Dictionary<string, List<int>>();
        ReachedAchievements = new Dictionary<string, List<bool>>();
        CollectedAchievementSteps = new Dictionary<string, int>();


        // The tracked element name is the key in all three dictionaries; Dictionary.Add throws if
        // two definitions share a tracked element.
        foreach (achievementData achievementDef in GlobalAppData.instance.achievementDataList) {
            FillDataCollectorWithElement(achievementDef);
            List<int> stepDefinition = achievementDef.GetStepRequirements();

            AchievementSteps.Add(achievementDef.trackedElement, stepDefinition);

            List<bool> reachedElements = new List<bool>();
            // Every step starts unreached; the real states are computed after the backend data
            // arrives.
            stepDefinition.ForEach(x => reachedElements.Add(false));
            ReachedAchievements.Add(achievementDef.trackedElement, reachedElements);

            CollectedAchievementSteps.Add(achievementDef.trackedElement, 0);
        }

        // Profile data may already be loaded; otherwise the fetch waits for the profile-loaded
        // event, and GetCollectedDataFromBackend unsubscribes itself there.
        if (BackendManager.ProfileIsReady) {
            GetCollectedDataFromBackend();
        } else {
            BackendManager.OnPlayerProfileLoaded += GetCollectedDataFromBackend;
        }
    }

    public void GetCollectedDataFromBackend() {
        BackendManager.OnPlayerProfileLoaded -= GetCollectedDataFromBackend;

        BackendManager.Instance.GetCollectedAchievementData((data, collectedStages) => {
            // With no stored data the current default counters are pushed to the backend, and
            // initialisation still completes so listeners are not left waiting.
            if (data == null) {
                Debug.LogError("AchievementDataCollector: profile achievement data is null! Attempting to fix by resetting achievement data in backend.");
                UpdateBackendWithCollectedData();

                InitialiseFinished();
                OnDataCollectedFromBackend();
                return;
            }

            DataCollection tmpCollection = new DataCollection();
            tmpCollection.Setup();

            // Only keys defined locally are copied, so backend entries with no matching definition
            // are dropped, and defined keys absent from the backend keep their defaults.
            foreach (string key in Collection.Keys) {
                object objToCopy = GetDefaultValueForEntry(key);

                if (data.ContainsKey(key)) {
                    objToCopy = data[key];
                } else {
                    Debug.LogWarning(key + " not exitend in profile dictionary. using default value for now.");
                }

                // The type of the existing local value chooses the conversion, so a backend int or
                // long stored for an int counter passes through Convert.ToInt32 instead of a
                // direct cast.
                object v = Collection.GetFieldValue<object>(key);
                if (v is bool) {
                    tmpCollection.SetBool(key, (bool)objToCopy);
                } else if (v is int) {
                    try {
                        int tmpI = Convert.ToInt32(objToCopy);
                        tmpCollection.SetInt(key, tmpI);
                    } catch (Exception e) {
                        Debug.LogError("Exception:" + e.Message);
                    }

                } else if (v is float) {
                    tmpCollection.SetFloat(key, Convert.ToSingle(objToCopy));
                } else {
                    tmpCollection.SetString(key, (string)objToCopy);
                }
            }

            Collection = tmpCollection;

            // Passing false refreshes the profile-derived counters without running the trigger
            // update yet; the next line recomputes reached states with events off, so steps
            // already reached before this session do not raise OnAchievementCompleted again.
            UpdateProfileSpecificDataForAchievements(false);
            UpdateProrgressTriggers(false);

            // Replaced by the backend dictionary; definitions missing from the profile start at 0.
            CollectedAchievementSteps = collectedStages;
            foreach (string key in AchievementSteps.Keys) {
                if (!CollectedAchievementSteps.ContainsKey(key)) {
                    CollectedAchievementSteps.Add(key, 0);
                }
            }

            InitialiseFinished();
            OnDataCollectedFromBackend();
        });
    }

    public void UpdateProfileSpecificDataForAchievements(bool updateData) {
        //rather set this value than increase it in case sth went wrong the last session (app closed without disconnecting from opponent => save not called)
        ProfileData profile = GlobalAppData.instance.playerProfile;
        // The profile's card count minus two is used, so a collection of 12 cards stores 10.
        SetToHighestValue("CardsCollected", profile.cardCollection.Count - 2); //starting set + root card
        SetToHighestValue("HighestArena", profile.arenaLevel);
        SetToHighestValue("JoinedClan", profile.clanID != null ? 1 : 0);

        if (updateData) {
            UpdateProrgressTriggers();
        }
    }

    public void CollectStepForElement(string achievementKey, int stepIndex, Action successCallback, Action errorCallback) {
        // The backend takes a one-based step number, so step index 0 is sent as 1.
        BackendManager.Instance.CollectAchievementStep(achievementKey, stepIndex + 1, successCallback, errorCallback);
    }

    public void UpdateBackendWithCollectedData() {
        Dictionary<string, int> dataDicToSend = new Dictionary<string, int>();
        foreach (string key in Collection.Keys) {
            // Every counter is sent as an int through GetInt, whatever its tracked type.
            dataDicToSend.Add(key, Collection.GetInt(key));
        }

        GlobalAppData.instance.playerProfile.achievementDataCollection = dataDicToSend;
        GlobalAppData.instance.playerProfile.collectedAchievementSteps = CollectedAchievementSteps;

        // On success the triggers are recomputed with events on, so steps that became reached
        // since the last update raise OnAchievementCompleted; the error callback throws inside the
        // backend callback.
        BackendManager.Instance.UpdateCollectedAchievementData(
            Collection.GetCompleteCollection(),
            CollectedAchievementSteps,
            UpdateProrgressTriggers,
            () => {
                throw new Exception("Unable to update achievement collection data.");
            });
    }

    public void UpdateProrgressTriggers() {
        UpdateProrgressTriggers(true);
    }

    /// <summary>
    /// Works in three passes: build a fresh set of reached flags from the current counters, compare
    /// it with the previous set to raise events for steps that went from unreached to reached, then
    /// store the fresh set and report every reached step to the social system.
    /// </summary>
    public void UpdateProrgressTriggers(bool triggerNewlyReached) {
        Dictionary<string, List<bool>> updateReachedStates = new Dictionary<string, List<bool>>();

        foreach (string key in ReachedAchievements.Keys) {
            List<bool> tmpList = new List<bool>();

            for (int index = 0; index < ReachedAchievements[key].Count; index++) {
                // For example, an int counter of 7 with thresholds 5, 10 and 20 gives the flags
                // true, false, false.
                bool state = CalcTriggerType(Collection.GetFieldValue<object>(key), AchievementSteps[key][index]);
                tmpList.Add(state);
            }

            updateReachedStates.Add(key, tmpList);
        }

        if (triggerNewlyReached) {
            foreach (string key in ReachedAchievements.Keys) {
                for (int index = 0; index < ReachedAchievements[key].Count; index++) {
                    if (updateReachedStates[key][index] && !ReachedAchievements[key][index]) {
                        // trigger OnAchievementUnlocked
                        OnAchievementCompleted(key, index);
                    }
                }
            }
        }

        //set reached states to updated dic
        ReachedAchievements = updateReachedStates;

        // Every reached step is reported on each call, not only newly reached ones, and the social
        // id is taken from the definition's per-step list at the same index.
        foreach (string key in updateReachedStates.Keys) {
            for (int index = 0; index < updateReachedStates[key].Count; index++) {
                achievementData elementData = GlobalAppData.instance.achievementDataList.Find(x => x.trackedElement == key);

                if (updateReachedStates[key][index]) {
                    // register with social system
                    string avmId = elementData.GetGoogleAVMIdPerStep()[index];
                    SetAchievementCompletedToSystem(avmId);
                }
            }
        }
    }

    private void SetAchievementCompletedToSystem(string avmId) {
        SendSocialAchievementProgress(avmId);

    }

    private static void SendSocialAchievementProgress(string avmId) {
        // Progress 100 reports the achievement as fully complete.
        Social.ReportProgress(avmId, 100, (bool bSuccess) => {
            Debug.Log("[SSLog]:" + avmId + " Unlocked. success:" + bSuccess);
        });
    }


    /// <summary>
    /// A bool counter meets a step only when it is true and the step threshold is 1; an int counter
    /// meets a step when it is at least the threshold; any other type, including float and null,
    /// never meets a step.
    /// </summary>
    private bool CalcTriggerType(object collectedData, int stepVal) {
        if (collectedData is bool) {
            // if it is bool, check against stepVal 1 and return
            if (stepVal == 1 && (bool)collectedData) {
                return true;
            } else {
                return false;
            }

        } else if (collectedData is int) {
            // if it is int check against step value
            return ((int)collectedData >= stepVal);
        } else {
            Debug.LogWarning("Unhandled data collection type for object: " + collectedData);
            return false;
        }
    }

    private void FillDataCollectorWithElement(achievementData achievementDef) {
        // Track types other than int, bool, float and string add no entry for that element.
        switch (achievementDef.trackType) {
            case "int":
                Collection.SetInt(achievementDef.trackedElement, 0);
                break;
            case "bool":
                Collection.SetBool(achievementDef.trackedElement, false);
                break;
            case "float":
                Collection.SetFloat(achievementDef.trackedElement, 0f);
                break;
            case "string":
                Collection.SetString(achievementDef.trackedElement, null);
                break;
            default:
                break;
        }
    }

    public AchievementInfo GetAchievementInfoForElement(achievementData achievement) {

        // The returned index equals the step count once every step is reached and claimed.
        int step = GetHighestUnreachedUnclaimedStepForAchievement(achievement);

        //round up collected state
        bool achievementCollected = false;
        // When every step is done the last step is shown and marked collected, so an achievement
        // with 3 steps shows step 2 instead of indexing past its lists.
        if (step >= achievement.steps) {
            achievementCollected = true;
            step = achievement.steps - 1;
        }

        int currentProrgessNumbers = 0;
        object val = Collection.GetFieldValue<object>(achievement.trackedElement);
        // Bool counters show as 0 or 1 progress; counters of any other type show 0.
        if (val is bool) {
            currentProrgessNumbers = Collection.GetBool(achievement.trackedElement) ? 1 : 0;
        } else if (val is int) {
            currentProrgessNumbers = Collection.GetInt(achievement.trackedElement);
        }

        // Each per-step list on the definition must have at least as many entries as its step
        // count, because the same step index reads all of them.
        int numbersTarget = achievement.GetStepRequirements()[step];

        AchievementInfo info = new AchievementInfo {
            Name = achievement.GetLocalizedName(),
            Description = achievement.GetLocalizedDescriptionPerStep()[step],
            IconID = achievement.iconId,
            CurrentStep = step,
            TotalSteps = achievement.steps,
            CurrentProrgess = currentProrgessNumbers,
            ProgressTarget = numbersTarget,
            Collected = achievementCollected,
            RewardHCAmount = achievement.GetReward1AmountPerStep()[step],
            RewardXPAmount = achievement.GetReward2AmountPerStep()[step],
            TrackedElement = achievement.trackedElement
        };

        return info;
    }

    private int GetHighestUnreachedUnclaimedStepForAchievement(achievementData achievement) {

        int countIndex = 0;
        string key = achievement.trackedElement;

        // Counts the leading steps that are both reached and claimed. With reached flags true,
        // true, false and 1 claimed step, index 0 passes, index 1 fails because 1 is not above 1,
        // and the result is 1: the first step still waiting to be claimed or reached.
        while (ReachedAchievements[key].Count > countIndex && ReachedAchievements[key][countIndex] && CollectedAchievementSteps[key] > countIndex) {
            countIndex++;
        }
        return countIndex;
    }

    public void SetCollectStepForElement(string key, int step) {
        // Marks steps up to and including step as claimed, capped at the step count, so step 2 or
        // step 5 on a three-step achievement both store 3.
        CollectedAchievementSteps[key] = Mathf.Min(step + 1, AchievementSteps[key].Count);
    }

    public int GetCurrentProrgressForElement(string key) {
        // The counter is read as an int whatever its tracked type.
        return Collection.GetInt(key);
    }
}
