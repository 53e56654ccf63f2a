/*
 * Renders one friendly-battle request in the clan news feed, choosing its layout from the
 * request's status: waiting, in progress, finished or cancelled. Initialise clears the cached
 * request, lets the base class store the new message, then runs a shared setup that shows the
 * group for the status and the localized header and body. The status-specific filling of names,
 * map and results follows. The two buttons send the accept or cancel request through the backend
 * and game manager singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Warzone.Helper;

public class FriendlyBattleRequestNewsEntry : NewsEntryHandler
{

    private const string LOCA_TAG_FRIENDLYBATTLE = "ui_frbat_friendyBattle";
    private const string LOCA_TAG_CHALLENGER = "ui_frbat_challenger";
    private const string LOCA_TAG_MAP = "ui_frbat_selectedMap";
    private const string LOCA_TAG_ACCEPT_CHALLENGE = "ui_frbat_acceptChallenge";
    private const string LOCA_TAG_WINNER = "ui_winner";
    private const string LOCA_TAG_LOSER = "ui_loser";
    private const string LOCA_TAG_DRAW = "ui_draw";
    private const string LOCA_TAG_CANCEL_REQUEST = "ui_cancel";
    private const string LOCA_TAG_REQUEST_CANCELLED = "ui_frbat_request_cancelled";
    private const string LOCA_TAG_CANCELLED = "ui_cancelled";

    /// <summary>
    /// Pairs a status with the GameObject group shown for it; all other groups are hidden.
    /// </summary>
    [System.Serializable]
    public struct FriendlyBattleStatusToObjectGroupMapping
    {
        public FriendBattleStatus Status;
        public GameObject Group;
    }
    /// <summary>
    /// More than one entry can name the same status, and each of them is then shown.
    /// </summary>
    public List<FriendlyBattleStatusToObjectGroupMapping> VisibleGroupPerActivation;

    public List<Text> TxtsChallengerLabel;
    public List<Text> TxtsSelectedMapLabel;

    public List<Text> TxtsChallengerNames;
    public List<Text> TxtsSelectedMapNames;


    public Button BtnAcceptChallenge;
    public Button BtnCancelChallenge;

    public Text TxtAcceptChallenge;
    public Text TxtCancelChallenge;

    public Text TxtOpposerName;
    public Text TxtWinner;
    public Text TxtLoser;

    public Text TxtWinnerName;
    public Text TxtLoserName;

    public Text TxtWinnerBPPoints;
    public Text TxtLoserBPPoints;
    public Text TxtDraw;
    public Text TxtCancelled;

    private ClanNewsFriendlyBattleRequest _dataInternal;

    /// <summary>
    /// Indexed by the integer value of the status in SharedSetup, so the order here must follow the
    /// order of the FriendBattleStatus values.
    /// </summary>
    private readonly List<string> LOCA_TAGS_INFO_PER_STATE = new List<string>
    {
        "ui_frbat_waiting",
        "ui_frbat_inprogress",
        "ui_frbat_finished",
        LOCA_TAG_REQUEST_CANCELLED
    };

    /// <summary>
    /// Indexed by the game mode's integer value minus one in GetLocaTagForSelectedMap.
    /// </summary>
    private readonly List<string> LOCA_TAG_GAMEMODES = new List<string>
    {
        "siege",
        "domination",
        "conquest"
    };

    /// <summary>
    /// Casts the base class's TitledMessage on first use and caches it; the cast yields null when
    /// the message is another type.
    /// </summary>
    public ClanNewsFriendlyBattleRequest FriendlyBattleReqData
    {
        get
        {
            if (_dataInternal == null)
            {
                _dataInternal = TitledMessage as ClanNewsFriendlyBattleRequest;
            }
            return _dataInternal;
        }
    }

    public override void Initialise(ITitledMessage news)
    {
        // Clearing the cache first makes a reused row read the new message instead of the previous
        // one.
        _dataInternal = null;

        base.Initialise(news);

        this.SharedSetup();
        switch (FriendlyBattleReqData.friendlyBattleStatus)
        {
            case FriendBattleStatus.WaitingForPlayer:
                this.SetupForWaitingForPlayer();
                break;

            case FriendBattleStatus.CurrentlyPlaying:
                this.SetupForCurrentlyBatteling();
                break;

            case FriendBattleStatus.Finished:
                this.SetupForBattleFinished();
                break;

            case FriendBattleStatus.Cancelled:
                this.SetupForCancelled();
                break;
        }
    }

    private void SharedSetup()
    {
        this.ActivateGroupForSpecificState(FriendlyBattleReqData.friendlyBattleStatus);

        this.headerTF.text = StringUtility.GetLocalizedString(LOCA_TAG_FRIENDLYBATTLE);

        int infoTextId = (int)FriendlyBattleReqData.friendlyBattleStatus;
        string infoText = StringUtility.GetLocalizedString(LOCA_TAGS_INFO_PER_STATE[infoTextId]);
        this.bodyTF.text = infoText;
    }

    private void SetupForWaitingForPlayer()
    {
        this.SetTextGroupToLocalizedString(TxtsChallengerLabel, LOCA_TAG_CHALLENGER);
        this.SetTextGroupToValue(TxtsChallengerNames, FriendlyBattleReqData.ownerName);

        this.SetTextGroupToLocalizedString(TxtsSelectedMapLabel, LOCA_TAG_MAP);
        string locaTag = GetLocaTagForSelectedMap();
        this.SetTextGroupToLocalizedString(TxtsSelectedMapNames, locaTag);

        this.TxtAcceptChallenge.text = StringUtility.GetLocalizedString(LOCA_TAG_ACCEPT_CHALLENGE);
        this.TxtCancelChallenge.text = StringUtility.GetLocalizedString(LOCA_TAG_CANCEL_REQUEST);

        // Creator is decided by comparing the request owner's name with the local player's
        // username; the creator sees only the cancel button, everyone else only accept.
        bool isCreator = (FriendlyBattleReqData.ownerName == GlobalAppData.instance.playerProfile.username);
        bool isOpponent = !isCreator;
        this.BtnCancelChallenge.gameObject.SetActive(isCreator);
        this.BtnAcceptChallenge.gameObject.SetActive(isOpponent);
    }

    private void SetupForCurrentlyBatteling()
    {
        this.SetTextGroupToLocalizedString(TxtsChallengerLabel, LOCA_TAG_CHALLENGER);
        this.SetTextGroupToValue(TxtsChallengerNames, FriendlyBattleReqData.ownerName);

        this.TxtOpposerName.text = FriendlyBattleReqData.otherPlayerName;
    }

    private void SetupForBattleFinished()
    {
        this.TxtWinner.text = StringUtility.GetLocalizedString(LOCA_TAG_WINNER);
        this.TxtLoser.text = StringUtility.GetLocalizedString(LOCA_TAG_LOSER);
        this.TxtDraw.text = StringUtility.GetLocalizedString(LOCA_TAG_DRAW);

        // The -1 points and placeholder names are replaced in every branch below.
        int winnerPoints = -1;
        int loserPoints = -1;
        string winnerName = "!unhandled!";
        string loserName = "!unhandled!";
        // result[0] pairs with the owner and result[1] with the other player. Example: 3 and 5
        // makes the other player the winner with 5 and the owner the loser with 3.
        if (FriendlyBattleReqData.result[0] > FriendlyBattleReqData.result[1])
        {
            winnerPoints = FriendlyBattleReqData.result[0];
            loserPoints = FriendlyBattleReqData.result[1];
            winnerName = FriendlyBattleReqData.ownerName;
            loserName = FriendlyBattleReqData.otherPlayerName;
            this.TxtDraw.gameObject.SetActive(false);
        }
        else if (FriendlyBattleReqData.result[0] < FriendlyBattleReqData.result[1])
        {
            winnerPoints = FriendlyBattleReqData.result[1];
            loserPoints = FriendlyBattleReqData.result[0];
            winnerName = FriendlyBattleReqData.otherPlayerName;
            loserName = FriendlyBattleReqData.ownerName;
            this.TxtDraw.gameObject.SetActive(false);
        }
        else
        {
            // On a tie the owner fills the winner slot and the other player the loser slot, with
            // the winner and loser labels hidden so only the draw label remains.
            winnerPoints = FriendlyBattleReqData.result[0];
            loserPoints = FriendlyBattleReqData.result[1];
            winnerName = FriendlyBattleReqData.ownerName;
            loserName = FriendlyBattleReqData.otherPlayerName;
            this.TxtWinner.gameObject.SetActive(false);
            this.TxtLoser.gameObject.SetActive(false);
        }

        this.TxtWinnerName.text = winnerName;
        this.TxtLoserName.text = loserName;

        this.TxtWinnerBPPoints.text = winnerPoints.ToString();
        this.TxtLoserBPPoints.text = loserPoints.ToString();
    }

    private void SetupForCancelled()
    {
        this.SetTextGroupToLocalizedString(TxtsChallengerLabel, LOCA_TAG_CHALLENGER);
        this.SetTextGroupToValue(TxtsChallengerNames, FriendlyBattleReqData.ownerName);

        this.SetTextGroupToLocalizedString(TxtsSelectedMapLabel, LOCA_TAG_MAP);
        string locaTag = GetLocaTagForSelectedMap();
        this.SetTextGroupToLocalizedString(TxtsSelectedMapNames, locaTag);

        this.TxtCancelled.text = StringUtility.GetLocalizedString(LOCA_TAG_CANCELLED);
    }

    public void OnAcceptChallengeBtnClicked()
    {
        // On success the backend's battle id and game mode start the match; on failure the error
        // is only logged.
        BackendManager.Instance.ClanAcceptFriendlyBattle(FriendlyBattleReqData.uniqueId,
            (string battleId, GameMode mode) =>
            {
                GameManager.Instance.StartFriendlyBattle(battleId, mode, false);
            },
            () =>
            {
                this.HandleAcceptChallengeError();
            }
        );
    }

    public void OnCancelChallengeBtnClicked()
    {
        // Cancelling uses the game manager's current friendly battle config rather than this row's
        // request data.
        if (GameManager.Instance.CurrentFriendlyBattleConfig == null) 
        {
            Debug.LogError("FriendlyBattleRequestNewsEntry: CurrentFriendlyBattleConfig is null. Ignoring cancel request.");
            return;
        }

        // The room is left and the cancel request sent with empty callbacks; the config is marked
        // cancelled and cleaned up right away without waiting for the backend reply.
        GameManager.Instance.LeaveRoom();
        BackendManager.Instance.ClanCancelFriendlyBattleRquest(GameManager.Instance.CurrentFriendlyBattleConfig.BattleId,
            wasSuccess =>
            {
            },
            () =>
            {
            }
        );

        GameManager.Instance.CurrentFriendlyBattleConfig.Cancelled = true;
        GameManager.Instance.AfterMatchCleanup();
    }

    private void HandleAcceptChallengeError()
    {
        Debug.LogError("FriendlyBattleRequestNewsEntry: There was an error when accepting friendly battle challenge.");
    }

    private void ActivateGroupForSpecificState(FriendBattleStatus state)
    {
        VisibleGroupPerActivation.ForEach(x =>
        {
            bool isEnabled = (x.Status == state);
            x.Group.SetActive(isEnabled);
        });
    }

    private void SetTextGroupToLocalizedString(List<Text> txtGroup, string locaTag)
    {
        var text = StringUtility.GetLocalizedString(locaTag);
        this.SetTextGroupToValue(txtGroup, text);
    }

    private void SetTextGroupToValue(List<Text> txtGroup, string value)
    {
        txtGroup.ForEach(x => x.text = value);
    }

    private string GetLocaTagForSelectedMap()
    {
        GameMode gamemode = EnumHelper.ParseValue<GameMode>(FriendlyBattleReqData.selectedMap);
        // Example: a parsed mode with integer value 2 gives index 1, domination; a value outside 1
        // to 3 logs an error and falls back to index 0, siege.
        int targetId = (int)gamemode - 1;
        if (targetId < 0 || targetId >= LOCA_TAG_GAMEMODES.Count)
        {
            Debug.LogError("FriendlyBattleRequestNewsEntry: " + FriendlyBattleReqData.selectedMap + " is not a valid friendly battle gamemode!");
            targetId = 0;
        }

        string locaTag = LOCA_TAG_GAMEMODES[targetId];
        return locaTag;
    }
}
