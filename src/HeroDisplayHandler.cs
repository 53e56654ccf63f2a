/*
 * Drives one commander panel of the match HUD, bound to the local player or to the opponent
 * depending on PlayerTypeRepresenting. Start waits for the level's players-created event;
 * SetupForPlayer then resolves this panel's Player, fills in name, level, trophies, clan and hero
 * images, hands the player to HeroEnergyBarsHandler, and subscribes to energy, message and
 * game-state events. Energy changes drive the percentage label and the ready highlight. The hero
 * unit portrait supports tap-to-select and drag-to-deploy through the shared card, input and drag
 * singletons. SetActivation hides or shows the panel and pauses energy and selection updates while
 * it is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroDisplayHandler : MonoBehaviour {

    // Class instance members
    public PlayerClientType PlayerTypeRepresenting;
    public HeroEnergyBarsHandler HeroEnergyBarsHandler;

    public Text heroPercentageTF;
    public Image HeroSprite;
    public Image HeroUnitSprite;
    public Animator SelectAnimator;

    public Text PlayerName;

    [SerializeField]
    private Text ClanNameTF;

    [SerializeField]
    private Image ImgClanEmblem;

    [SerializeField]
    private GameObject HeroUnitReadyHighlight;

    [SerializeField]
    private Text TrophiesDisplay;

    public GameObject TrophiesIcon;

    private float HeroPercentage;
    /// <summary>
    /// Resolved in SetupForPlayer; the hero unit handlers, HandlePlayerMessage and SetActivation
    /// read it, so they assume players have already been created.
    /// </summary>
    private Player PlayerBelongingTo;

    public GameObject MsgButtonGroup;
    public List<Text> TxtMsgButtons;
    public Text TextBoxContent;
    public Animator TextBoxAnimator;
    public Animator VisStateAnimator;
    /// <summary>
    /// Mirrors the last SetActivation call. While false, energy updates and select-state changes
    /// are dropped, which is why reactivation re-reads HeroEnergy.
    /// </summary>
    bool IsActive = true;

    /// <summary>
    /// Changed only through SetHeroUnitSelectState; while true, the next click reported by the
    /// input handler turns into a hero unit drag.
    /// </summary>
    bool HeroUnitSelected = false;

    /// <summary>
    /// A message id is an index into this list, so valid ids are 0 to 5; the button at the same
    /// index in TxtMsgButtons is labelled with the same key.
    /// </summary>
    readonly List<string> MSG_CONTENTS_LOCA_TAGS = new List<string>()
    {
        "ui_match_msg_1",
        "ui_match_msg_2",
        "ui_match_msg_3",
        "ui_match_msg_4",
        "ui_match_msg_5",
        "ui_match_msg_6"
    };

    private void Start() {
        // Setup is deferred because this panel's Player does not exist yet when Start runs.
        Level.Instance.OnPlayersCreated += SetupForPlayer;
        InputHandler.Instance.OnClicked += HandleClick;

        if(ClanNameTF != null) {
            ClanNameTF.text = StringUtility.GetLocalizedString("ingame_noClan");
        }

        // Each button text gets the localized key whose position matches the button's index, so
        // there can be no more buttons than keys.
        TxtMsgButtons.For((x,index) => x.text = StringUtility.GetLocalizedString(MSG_CONTENTS_LOCA_TAGS[index]));
    }

    void ShowStartingMessage() {
        // Tutorial matches skip the greeting; otherwise message 0 appears two seconds after setup.
        if(Level.Instance.IsTutorialMatch == false) {
            StartCoroutine(Co_WaitBeforeDisplayingStartingMessage());
        }
    }

    System.Collections.IEnumerator Co_WaitBeforeDisplayingStartingMessage() {
        yield return new WaitForSeconds(2f);
        ShowPlayerMessage(0);
    }

    /// <summary>
    /// A click anywhere while the hero unit is selected clears the selection and starts a drag;
    /// OnHeroUnitDragged returns early if the hero unit cannot be played, so the click then only
    /// deselects.
    /// </summary>
    void HandleClick(TrueSync.TSVector ignorePos) {
        // keep track of hero unit select state
        if(HeroUnitSelected) {
            // overtapped and deselect the hero unit
            SetHeroUnitSelectState(false);
            OnHeroUnitDragged();
        }
    }

    public void ToggleMsgButtonGroup() {
        MsgButtonGroup.SetActive(!MsgButtonGroup.activeSelf);
    }

    #region Map Pings

    /// <summary>
    /// Nothing is displayed here; a panel shows the message only when Level raises OnPlayerMessage
    /// with that panel's slot.
    /// </summary>
    public void SendPlayerMessage(int msgId) {
        ToggleMsgButtonGroup();
        Level.Instance.LocalPlayerInputHandler.SyncMessage(msgId);
    }

    void SetupForPlayer()
    {
        // Unsubscribing first makes setup run at most once per panel, even if the event fires
        // again.
        Level.Instance.OnPlayersCreated -= SetupForPlayer;

        Level.Instance.OnPlayerMessage += HandlePlayerMessage;
  
        // The local panel uses the local faction and the other panel the opposing slot, e.g. a
        // local faction of Player2 binds the enemy panel to GetEnemySlotForSlot(Player2).
        PlayerSlot belongingToSlot = PlayerSlot.Player1;

        if(PlayerTypeRepresenting == PlayerClientType.Local) {
            belongingToSlot = GameManager.Instance.PlayerFaction;
        }
        else {
            belongingToSlot = Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction);
        }
        

        PlayerBelongingTo = Level.Instance.GetPlayerForSlot(belongingToSlot);

        bool IsEnemyPlayer = PlayerBelongingTo.Slot != GameManager.Instance.PlayerFaction;


        if (PlayerName != null) {

            if (IsEnemyPlayer) {
                // The enemy name comes from the match config rather than the Player, with the
                // level appended, e.g. a level 7 opponent shows as "Name - 7".
                PlayerName.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name + " - " + PlayerBelongingTo.PlayerLevel;

                if(GameManager.Instance.CurrentMatchConfig.IsChallengeMatch == true) {
                    // do not display any trophies during a challenge match
                    this.TrophiesDisplay.gameObject.SetActive(false);
                    this.TrophiesIcon.SetActive(false);
                }
                else {
                    this.TrophiesDisplay.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies.ToString();
                }

                string clanName = string.Empty;
                // -1 means no emblem, leaving the emblem sprite as it is in the scene; any other
                // value indexes ClanBadges directly.
                int emblemId = -1;

                if (GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo != null) {
                    clanName = GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanName;
                    emblemId = GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanEmblemId;
                }

                // Missing clan info and an empty clan name both fall back to the localized no-clan
                // text.
                if(string.IsNullOrEmpty(clanName)) {
                    clanName = StringUtility.GetLocalizedString("ingame_noClan");
                }

                ClanNameTF.text = clanName;

                if(emblemId != -1) {
                    ImgClanEmblem.sprite = GlobalAppData.instance.ClanBadges[emblemId];
                }


                
            }
            else {
                PlayerName.text = GameManager.Instance.LocalPlayerUserName + " - " + PlayerBelongingTo.PlayerLevel;
            }

        }


        // Current values are applied before subscribing so the panel is correct from the first
        // frame.
        SetHeroPercentage(PlayerBelongingTo.HeroEnergy);
        SetImages(PlayerBelongingTo.HeroId);

        HeroEnergyBarsHandler.Setup(PlayerBelongingTo);

        PlayerBelongingTo.OnHeroEnergyChanged += SetHeroPercentage;

        Level.Instance.OnGameStateChanged += HandleGameStateChanged;

        ShowStartingMessage();

        
    }

    void HandleGameStateChanged(GameState newState) {
        // At game over the ready highlight is forced off, whatever the energy.
        if(newState == GameState.Over && HeroUnitReadyHighlight != null) {
            HeroUnitReadyHighlight.SetActive(false);
        }
    }

    void HandlePlayerMessage(PlayerSlot slot, int id) {
        // Both panels receive every message; each shows only those sent from its own player's
        // slot.
        if(slot == PlayerBelongingTo.Slot) {
            ShowPlayerMessage(id);
        }
    }

    /// <summary>
    /// id must be a valid index into MSG_CONTENTS_LOCA_TAGS; the "on" trigger plays the text box
    /// animation again for each message.
    /// </summary>
    public void ShowPlayerMessage(int id) {

        // determine message to display
        string locaTag = MSG_CONTENTS_LOCA_TAGS[id];
        // translation
        string translation = StringUtility.GetLocalizedString(locaTag);

        // display
        TextBoxContent.text = translation;
        TextBoxAnimator.SetTrigger("on");

    }

    /// <summary>
    /// id keys commanderDataDictionary. The portrait uses the commander's uniqueID plus "_ingame"
    /// and is optional, while the hero unit sprite uses heroUnitInstanceID and must be assigned.
    /// </summary>
    void SetImages(string id)
    {
        // load hero sprite
        CommanderData data = GlobalAppData.instance.commanderDataDictionary[id];
        if (HeroSprite != null)
        {
            HeroSprite.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID + "_ingame", false);
            HeroSprite.gameObject.SetActive(true);
        }

        // load hero unit sprite
        HeroUnitSprite.sprite = GlobalAppData.instance.GetUnitIcon(data.heroUnitInstanceID, false);

        HeroUnitSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Example: 42.36 is shown as "42.4 %". The highlight turns on only at exactly 100, so 99.99
    /// keeps it off.
    /// </summary>
    void SetHeroPercentage(float set)
    {
        if(IsActive == false) {
            return;
        }

        if (heroPercentageTF != null)
        {
            heroPercentageTF.text = set.ToString("F1") + " %";
        }

        if(HeroUnitReadyHighlight != null) {
            HeroUnitReadyHighlight.SetActive(set == 100f);
        }
    }

    #endregion

    #region HeroUnit

    /// <summary>
    /// Does nothing while HeroUnitStage is 0. Other cards are deselected first so only the hero
    /// unit appears selected on the panel and map, and card input is unlocked at the end, releasing
    /// the lock taken in OnPointerDown.
    /// </summary>
    public void OnHeroUnitClicked() {

        if(PlayerBelongingTo.HeroUnitStage == 0) {
            return;
        }

        // deselect all cards first
        PlayerCardsHandler.Instance.DeselectAllCards();

        // indicate hero unit select state on UI
        SetHeroUnitSelectState(true);
        // show the hero unit select state on map
        Level.Instance.SelectCardForLocalPlayer(PlayerBelongingTo.HeroMechanic.HeroUnitForCurrentStage);

        // enable input handling again
        PlayerCardsHandler.Instance.LockHandlingInputs = false;
    }

    /// <summary>
    /// Puts the current-stage hero unit into the player's hand in Level and starts a drag from the
    /// portrait, so placement follows the same drag flow as cards. Returns early while
    /// CanPlayHeroUnit is false.
    /// </summary>
    public void OnHeroUnitDragged() {

        if(PlayerBelongingTo.CanPlayHeroUnit == false) {
            return;
        }

        // The UI deselection is needed only when cards are selected, while the map selection is
        // cleared below in every case.
        if(PlayerCardsHandler.Instance.SelectedCardsCount > 0) {
            // deselect other cards, if there are any registered select state
            Level.Instance.ClearSelectedCardsByLocalPlayer();
            PlayerCardsHandler.Instance.DeselectAllCards();
        }

        // deselect hero unit on map
        Level.Instance.ClearSelectedCardsByLocalPlayer();

        // hero unit
        Level.Instance.AddEntityForPlayerInHand(PlayerBelongingTo.HeroMechanic.HeroUnitForCurrentStage, PlayerBelongingTo.Slot);

        // card input
        Vector3 dragStartMousePos = IngameUI.Instance.Canvas.worldCamera.WorldToScreenPoint(this.HeroUnitSprite.transform.position);
        // The portrait's world position is converted through the canvas camera into screen space,
        // so the drag starts where the portrait is drawn.
        InputHandler.Instance.StartDragging(dragStartMousePos);
        CardDragHandler.Instance.RegisterDragCardObj(this.HeroUnitSprite.gameObject, DragDistanceType.Short);
    }

    public void DeselectHeroUnit() {
        SetHeroUnitSelectState(false);
    }

    public void OnPointerDown() {
        Debug.Log("OnPointerDown HeroDIsplay");
        PlayerCardsHandler.Instance.LockHandlingInputs = true;
    }

    /// <summary>
    /// Ignored while the panel is inactive. The animator is set only when its object is active, but
    /// the flag is stored either way.
    /// </summary>
    void SetHeroUnitSelectState(bool newState) {

        if(IsActive == false) {
            return;
        }

        if(SelectAnimator.gameObject.activeSelf) {
            SelectAnimator.SetBool("Selected", newState);
        }

        this.HeroUnitSelected = newState;
    }

    #endregion

    /// <summary>
    /// Called from IngameUI's visibility methods. IsActive is set before SetHeroPercentage runs,
    /// since that method returns early while inactive; reactivating therefore refreshes the label
    /// from the current HeroEnergy.
    /// </summary>
    public void SetActivation(bool newActivationState) {
        VisStateAnimator.SetBool("on", newActivationState);
        this.HeroEnergyBarsHandler.SetActivation(newActivationState);
        this.IsActive = newActivationState;

        if(ClanNameTF != null) {
            ClanNameTF.gameObject.SetActive(newActivationState);
        }

        if (PlayerName != null) {
            PlayerName.gameObject.SetActive(newActivationState);
        }

        if (newActivationState) {
            SetHeroPercentage( PlayerBelongingTo.HeroEnergy );
        }
    }

}
