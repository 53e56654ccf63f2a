/*
 * Debug panel whose button handlers load scenes, edit currency, XP and medals, and call backend
 * features for lucky boxes, tutorials, offers, leaderboards and push tests, mostly logging the
 * outcome. Scene loads first store on GameManager a match config built from the scene name, with
 * the game mode inferred from substrings. Backend calls go through the BackendManager, reached
 * either via GlobalAppData or its static Instance, and answer through callbacks. The object
 * deactivates itself in Start, so it shows only once something enables it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zaltavik;

public class GameManagerDebugUIHandler : MonoBehaviour
{
  public GameObject UIRoot;

  public Dropdown SceneNamesDropDown;

  public Text gameVersionTF;
  [SerializeField]
  InputField inputXP, inputMedals, inputCurrency;

  [SerializeField]
  Toggle campaignDifficulty;

  private bool ShowMenuOverride;
  /// <summary>
  /// A new empty list is returned on every read, so callers get no names from it.
  /// </summary>
  public List<string> SceneNames
  {
    get
    {
      return new List<string>();
    }
  }

  void Start()
  {
    gameObject.SetActive(false);
  }

  public void Update()
  {
  }

  /// <summary>
  /// Only UIRoot is toggled, not this component's own GameObject.
  /// </summary>
  public void SetShowStatus(bool newStatus)
  {
    UIRoot.SetActive(newStatus);
  }

  public void ToggleShowMenu()
  {
  }

  public void HandleStartSpecificSinglePlayerMatch(string sceneName)
  {
    // The game mode comes from GetGameModeForSceneName; for example a name containing Conquest
    // yields GameMode.Conquest.
    GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
    GameManager.Instance.StartSinglePlayerGame(3, true);
  }

  public void TestMaintenance()
  {
    AlmeliaUtility.OpenMaintenancePopup();
  }

  /// <summary>
  /// The checks run in order, so a name containing both Domination and Siege returns Domination. A
  /// name with none of the three words falls back to Siege, as the unitVideo scene in
  /// OnCinematicScene does.
  /// </summary>
  private GameMode GetGameModeForSceneName(string sceneName)
  {
    if (sceneName.Contains("Domination"))
    {
      return GameMode.Domination;
    }
    else if (sceneName.Contains("Conquest"))
    {
      return GameMode.Conquest;
    }
    else if (sceneName.Contains("Siege"))
    {
      return GameMode.Siege;
    }
    return GameMode.Siege;
  }

  public void GotoCampaignScene()
  {
    UnityEngine.SceneManagement.SceneManager.LoadScene("MissionMapScene");
  }

  public void OnLoadSelectedScene()
  {
    // The dropdown caption holds the currently selected option text, which is used as the scene
    // name.
    string sceneName = SceneNamesDropDown.captionText.text;
    GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
  }

  public void OnLoadSelectedSceneWithDefaultMatchConfig()
  {
    // This does the same steps as OnLoadSelectedScene.
    string sceneName = SceneNamesDropDown.captionText.text;
    GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);

    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
  }

  public void OpenPredefinedBox(string id)
  {
    LuckyBox.SlotType slotType = LuckyBox.SlotType.Predefined;
    BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
    // Requests the predefined box with zero for both numeric arguments. Non-null box data is shown
    // with an empty completion handler; null data is ignored.
    LuckyBoxProvider.Instance.OpenLuckyBox(backendManager,slotType, id, 0, 0, boxData => {

      if (boxData != null)
      {
        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxData, delegate () {
        });
      }
    });
  }

  /// <summary>
  /// The success flag is not read. For any type but Medals the profile is reloaded, and then the
  /// header field matching the type gets credit. Medals cause no header update here.
  /// </summary>
  private void OnAddCurrency(bool success, CurrencyType eType, int credit)
  {
    if (eType != CurrencyType.Medals)
    {
      AlmeliaUtility.ReloadProfile(() =>
      {
        {
          switch (eType)
          {
            case CurrencyType.SoftCurrency:
              UIManager.instance.UpdateHeaderSC(credit);
              break;
            case CurrencyType.HardCurrency:
              UIManager.instance.UpdateHeaderHC(credit);
              break;
            case CurrencyType.XP:
              UIManager.instance.UpdateHeaderXP(credit);
              break;
          }
        }
      });
    }
  }

  public void AddCurrency(int currencyType)
  {
    BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
    // Only soft and hard currency read the shared currency field, and Convert.ToInt32 throws on
    // text that is not an integer; XP and medals start from 0 and read their own fields below.
    int credit = (currencyType == (int)CurrencyType.SoftCurrency || currencyType == (int)CurrencyType.HardCurrency) ? System.Convert.ToInt32(inputCurrency.text) : 0;

    switch (currencyType)
    {
      case (int)CurrencyType.SoftCurrency:
        backendManager.AddCurrency(CurrencyType.SoftCurrency, credit, OnAddCurrency);
        break;

      case (int)CurrencyType.HardCurrency:
        backendManager.AddCurrency(CurrencyType.HardCurrency, credit, OnAddCurrency);
        break;
      case (int)CurrencyType.XP:
        // The XP and medal fields hold a target total, and the difference from the profile is
        // sent; for example input 500 with profile XP 320 sends 180, and a lower input sends a
        // negative amount.
        int xp = System.Convert.ToInt32(inputXP.text);
        int dXP = GlobalAppData.instance.playerProfile.xp;
        int toSub = xp - dXP;
        backendManager.AddCurrency(CurrencyType.XP, toSub, OnAddCurrency);
        break;
      case (int)CurrencyType.Medals:
        int trophy = System.Convert.ToInt32(inputMedals.text);
        int dTrophy = GlobalAppData.instance.playerProfile.trophies;
        int trophyToSub = trophy - dTrophy;
        backendManager.AddCurrency(CurrencyType.Medals, trophyToSub, OnAddCurrency);

        // The restart is called right after the request is issued, without waiting for its
        // callback.
        AlmeliaUtility.RestartApp();
        break;
    }
  }

  public void OnRestartApp()
  {
    AlmeliaUtility.RestartApp();
  }

  public void OnCinematicScene()
  {
    string sceneName = "unitVideo";
    GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);

    // The load is asynchronous and the returned operation is not kept.
    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
  }

  public void OnGetConditionalTutorial()
  {
    if (BackendManager.Instance)
    {
      // The callback logs the tutorial id and, when stringID is set, its localized text; null data
      // logs that none is available.
      BackendManager.Instance.GetConditionalTutorial("ct_001", null, delegate (ConditionalTutorialData data) {
        if (null != data)
        {
          string strText = null;
          if (!string.IsNullOrEmpty(data.stringID))
          {
            strText = StringUtility.GetLocalizedString(data.stringID);
          }
          Debug.LogFormat("[SSLog] conditional tutorial id:{0}, string:{1}", data.uniqueID, strText);
        }
        else
        {
          Debug.LogFormat("[SSLog] no conditional tutorial or already played.");
        }
      });
    }
  }

  public void OnUpdateConditionalTutorial()
  {
    if (BackendManager.Instance)
    {
      // This handler and OnResetConditionalTutorial differ only in passing true instead of false.
      BackendManager.Instance.UpdateConditionalTutorial("ct_001", true);
    }
  }

  public void OnSetCampaignDifficulty()
  {
  }

  public void OnResetConditionalTutorial()
  {
    if (BackendManager.Instance)
    {
      BackendManager.Instance.UpdateConditionalTutorial("ct_001", false);
    }
  }

  public void ResetAccount()
  {
  }

  public void TestPushNotification()
  {
    BackendManager backendManager = GlobalAppData.instance.GetBackendManager();

    Dictionary<string, string> map = new Dictionary<string, string>();
    // The profile's user id is sent under the key userId; the cloud code reply itself is not
    // inspected, only its arrival logged.
    map.Add("userId", GlobalAppData.instance.playerProfile.userID);
    backendManager.CallCloudCode("Test_SendPushNotification", map, delegate (CloudCodeResult result) {
      Debug.Log("[SSLog] TestPushNotification was called.");
    });
  }

  public void ResetGameCenterAchievement()
  {
  }

  public void ShowSocialAchievement()
  {
    Social.ShowAchievementsUI();
  }

  public void GetSocialLeaderboard()
  {
    BackendManager.Instance.GetLeaderboard(true, delegate (LadderInfo ladderInfo) {
    });
  }

  public void TestInstantFinsishUpgradeCard()
  {
    // The dictionary indexer throws KeyNotFoundException if the profile lacks this card. State is
    // logged before the upgrade, the success callback re-reads the profile to log it afterwards,
    // and the failure callback does nothing.
    CardCollectionInfo cci = GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"];
    Debug.Log(string.Format("CardCollection entry for ud_1_01 before upgrade. Level: {0}, owned: {1}.", cci.level, cci.owned));
    Debug.Log(string.Format("XP before upgrade: {0}.", GlobalAppData.instance.playerProfile.xp));
    Debug.Log(string.Format("SC before upgrade: {0}.", GlobalAppData.instance.playerProfile.softCurrency));

    BackendManager.Instance.UpgradeCard(cci, delegate (CardCollectionInfo success, int xp)
    {
      Debug.Log(string.Format("CardCollection entry for ud_1_01 after upgrade. Level: {0}, owned: {1}.", GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"].level, GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"].owned));
      Debug.Log(string.Format("XP after upgrade: {0}.", GlobalAppData.instance.playerProfile.xp));
      Debug.Log(string.Format("SC after upgrade: {0}.", GlobalAppData.instance.playerProfile.softCurrency));
    }, delegate (string errorMsg)
      {
      });
  }

  public void GetBoughtSpecialOffers()
  {
    BackendManager.Instance.GetAlreadyBoughtSpecialOffers(delegate() {
    },
    delegate ( ){ 

    });
  }

  public void BuySpecialOffer(string offerId)
  {
    // Both outcomes only write a log line, which is the pattern here and in the box-unlock and
    // collect handlers below.
    BackendManager.Instance.BuySpecialOffer(offerId, delegate ()
    {
      Debug.Log("Did it!");
    }, 
    delegate ()
    { 
      Debug.Log("Failed :(");
    });
  }

  public void StartUnlockingBox(int slot)
  {
    BackendManager.Instance.StartUnlockingLuckyBoxInSlot(slot, delegate(LuckyBoxUnlockInfo updatedBox)
    {
      Debug.Log("Did it!");
    },
    delegate(string error)
    {
      Debug.Log("Failed :(");
    });
  }

  public void CollectMultiplayerBox(int availableBoxes)
  {
    BackendManager.Instance.CollectMultiplayerLuckyBox(availableBoxes, delegate (CollectLuckyBoxResultData resultData)
    {
      Debug.Log("Successfull");
    }, delegate(string errorMsg)
    {
      Debug.Log("Error");
    });
  }

  public void OpenUnlockedLB(int slot)
  {
    // An empty slot yields an empty id instead of a null dereference; the slot index is also
    // passed as the last argument.
    string lbID = GlobalAppData.instance.playerProfile.luckyBoxInventory[slot] != null ? GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].luckyBoxID : string.Empty;

    LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, lbID, 0, 0, delegate(luckyBoxInfo boxInfo)
    {
      Debug.Log("Got it!");
    },slot);
  }

  public void CalculateRushCosts(int slot)
  {
    Debug.Log(GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].GetRushCost());
  }
}
