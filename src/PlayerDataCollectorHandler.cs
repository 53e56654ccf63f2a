/*
 * Keeps a persistent set of player counters and mirrors it to the backend. A single instance
 * survives scene loads. Once app data is ready, Setup creates seven int counters at zero and then
 * overwrites them with values fetched from the backend. Every change made through the base class's
 * methods raises OnDataChanged. That copies the counters into the player profile and pushes them
 * to the backend, unless the initial load failed. Completed achievements increment
 * numAchievementReached.
 */
using UnityEngine;
using System.Collections.Generic;



public class PlayerDataCollectorHandler : DataCollectorHandlerBase,IBackendDataCollectorHandler {

    public static PlayerDataCollectorHandler Instance;

    private bool collectedDataLoadFailed;

	public void Awake () {
		// A second copy destroys its own GameObject, so only the first one stays as Instance.
		if(Instance == null){
			Instance = this;
		}else{
			Destroy(this.gameObject);
		}
		DontDestroyOnLoad(this.gameObject);
	}
	
    public void Start () {
        Initialise();
        AchievementDataCollectorHandler.OnAchievementCompleted += HandleAchievementCompleted;
    }

    public override void Initialise () {
        base.Initialise();
        GlobalAppData.instance.OnDataReady += Setup;
    }

    protected override void HandleOwnDataChanged () {
        UpdateBackendWithCollectedData();
    }


	public void Setup () {
        // Unsubscribes at once, so a later OnDataReady does not rebuild the collection and lose
        // the loaded values.
        GlobalAppData.instance.OnDataReady -= Setup;
		Collection = new DataCollection();
        Collection.Setup();
        Collection.SetInt("numMultiplayerMatchesPlayed", 0);
		Collection.SetInt("numSinglePlayerMatchesPlayed", 0);
		Collection.SetInt("numSinglePlayerMissionsCompleted", 0);
        Collection.SetInt("numMultiplayerMatchesWon", 0);
        Collection.SetInt("numAchievementReached", 0);
        Collection.SetInt("numUpgrades", 0);
        Collection.SetInt("hasSpentHC", 0);
        if (BackendManager.ProfileIsReady) {
            GetCollectedDataFromBackend();
        } else {
            BackendManager.OnPlayerProfileLoaded += GetCollectedDataFromBackend;
        }
    }

    public void GetCollectedDataFromBackend () {
        BackendManager.OnPlayerProfileLoaded -= GetCollectedDataFromBackend;        
        BackendManager.Instance.GetCollectedPlayerData(
            (data) => {
                if (data == null) {
                    Debug.LogError("PlayerDataCollectorHandler: collected player data is null! Proceeding with empty collection!");
                    return;
                }
                foreach (string key in data.Keys) {
                    // Loaded values are written with SetField directly, so loading raises no
                    // OnDataChanged and nothing is sent straight back. Keys that Setup did not
                    // create are added as new counters.
                    Collection.SetField<int>(key, GetIntFromSystemDouble(data[key]));
                }
            },
             (string errorMsg) => {
            collectedDataLoadFailed = true;
            Debug.LogError("PlayerDataCollectorHandler: Error when receiving collected data from backend: " + errorMsg);
            }
        );
    }

    private int GetIntFromSystemDouble(object value){
        // Backend numbers arrive boxed as double. The cast truncates, so 3.0 becomes 3, and any
        // value not boxed as a double throws InvalidCastException.
        return (int)((double)value);
    }

    public void UpdateBackendWithCollectedData () {
        if (collectedDataLoadFailed) {
            Debug.LogWarning("PlayerDataCollectorHandler: collected data was not loaded from backend; backend update skipped.");
            return;
        }
		Dictionary<string,int> playerCollectData = new Dictionary<string, int>();
		// Every entry is read as an int, so the collection must hold only ints.
		foreach(string key in Collection.Keys){
			playerCollectData.Add(key,Collection.GetInt(key));
		}
        GlobalAppData.instance.playerProfile.playerDataCollection = playerCollectData;
        BackendManager.Instance.UpdateCollectedPlayerData(Collection.GetCompleteCollection(),
            () => {
                Debug.Log("PlayerDataCollectorHandler: Successfully updated backend player data collection.");
            },
            (string errorMsg) => {
                Debug.LogError("PlayerDataCollectorHandler: Error when trying to update player data collection to backend: " + errorMsg);
            }
        );
    }

    void HandleAchievementCompleted (string ignoredAchievName, int ignoredStep) {
        this.IncrementValueOfEntry("numAchievementReached");
    }
}
