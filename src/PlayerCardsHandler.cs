/*
 * Connects the local player's row of card UI handlers to a PlayerDeckHandler and to Level, and
 * turns clicks, drags and play results into changes to the hand. Start checks that global data is
 * ready and subscribes to Level and input events. It then builds either debug cards from every
 * active unit or the deck from the profile's current hand. Clicking toggles one selected card and
 * reports it to Level. Dragging, or clicking the level while a card is selected, starts a drag and
 * places an entity in hand. When Level reports a successful play, the selected id is cycled out of
 * the hand; a failed play only deselects. SelectedCards, which holds at most one id, is the state
 * these paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TrueSync;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerCardsHandler : MonoBehaviour {
    #region constants
    private const string LOG_TAG = "PlayerCardsHandler";
    #endregion

    /// <summary>
    /// Assigned in Awake, so it is null before any instance has woken, and a later instance's Awake
    /// replaces an earlier one.
    /// </summary>
    private static PlayerCardsHandler _instance;
    public static PlayerCardsHandler Instance {
        get { return _instance; }
    }

    // used by UI
    public List<IngameCardHandler> CardHandlers;
    /// <summary>
    /// Optional; when set, it shows the card after the hand, which is the entry at index
    /// CardHandlers.Count of the deck cycle.
    /// </summary>
    public IngameCardHandler PreviewCardHandler;

    // used for debugging
    public bool IsDebugHandler;
    public GameObject CardPrefabDebug;
    public RectTransform DebugCardHandlerParent;

    // used to track player and his cards
    private Player Player;
    /// <summary>
    /// Only created by InitializeDeckHandler, so in debug mode it stays null and the non-debug
    /// paths (clicking, dragging, playing, shuffling) cannot run.
    /// </summary>
    private PlayerDeckHandler PlayerDeckHandler;

    // Only usefull if there's only a limited number of cards that can be played per hand
    private List<string> SelectedCards;
    private bool LimitUsableCards = false;
    /// <summary>
    /// Hand positions that may be clicked or dragged; it is only read while LimitUsableCards is
    /// true, and it stays null until SetLimitPlayableCards sets it.
    /// </summary>
    private List<int> CardsAllowedToPlay;

    /// <summary>
    /// Set by OnPointerDown and cleared by CardClicked, so a press that lands on a card is not also
    /// handled as a click on the level.
    /// </summary>
    public bool LockHandlingInputs = false;

    public Animator VisStateAnimator;

    #region debugOnly
    /// <summary>
    /// Starts at -1 so the first increment in getNextAvailableCard reads unit 0.
    /// </summary>
    private int debugUnitCounter = -1;
    private List<string> DebugCards = new List<string>();
    #endregion


    [SerializeField] private Text nextCardTF;

    public int SelectedCardsCount {
        get { return SelectedCards.Count; }
    }
    /// <summary>
    /// Overtime counts as running, so energy overlays keep updating after regular time ends.
    /// </summary>
    private bool GameIsRunning { get { return (Level.Instance.CurrentGameState == GameState.Running || Level.Instance.CurrentGameState == GameState.Overtime); } }
    public List<string> PlayerDeck { get { return PlayerDeckHandler.PlayerDeck; } }

    /// <summary>
    /// Returns a new list on each read with the uniqueID of every unit whose bActive is true, in
    /// the order of GlobalAppData units.
    /// </summary>
    private List<string> AllPossibleCards {
        get {
            List<unitData> unlockedUnits = GlobalAppData.instance.units.FindAll(x => {
                bool state = true; // we want only to give access to unlocked units
                return (x.bActive == state);
            });
            // NOTE: This is using unit data ids, but on the level creator actual ids 
            // have to be supplied. So they have to match for predefined cycles to work. 
            List<string> allActiveUnitDataIds = new List<string>();
            unlockedUnits.ForEach(x => {
                allActiveUnitDataIds.Add(x.uniqueID);
            });
            return allActiveUnitDataIds;
        }
    }

    void Awake() {
        _instance = this;
    }

    void Start() {
        // pre GO checks
        if (GlobalAppData.instance == null || GlobalAppData.instance.status != GlobalAppData.DataStatus.Ready) { throw new Exception("PlayerCardsHandler: GlobalAppData either not initialized or not finished preparing."); }

        if (nextCardTF != null)
            nextCardTF.text = StringUtility.GetLocalizedString("ingame_next");

        Level.Instance.OnPlayersCreated += SetupForPlayer;
        Level.Instance.OnCardsPlayedSuccessfull += HandleCardsPlayed;
        Level.Instance.OnCardsPlayedUnsuccessfull += HandleCardsUnableToPlay;
        InputHandler.Instance.OnClicked += HandlePlayerClicked;

        // Example: units [A active, B inactive, C active]. At i=0 A is added. At i=1 B is skipped
        // and C is added. At i=2 the result is null. Handlers 0 and 1 and DebugCards [A, C]
        // therefore share the same indexes, which pos relies on.
        if (IsDebugHandler) {
            CardHandlers = new List<IngameCardHandler>();
            for (int i = 0; i < GlobalAppData.instance.units.Count; i++) {
                unitData data = getNextAvailableCard();
                if (data != null) {
                    // Should generate n card handlers after this loop
                    GameObject cardObj = Instantiate(CardPrefabDebug);
                    cardObj.transform.SetParent(DebugCardHandlerParent);
                    cardObj.transform.localScale = Vector3.one;
                    IngameCardHandler handler = cardObj.GetComponentInChildren<IngameCardHandler>();
                    CardHandlers.Add(handler);
                    EventTrigger dragTrigger = cardObj.AddComponent<EventTrigger>();
                    var callbackEntry = new EventTrigger.Entry();
                    callbackEntry.eventID = EventTriggerType.BeginDrag;
                    // The copy gives each listener its own index; capturing i would give every
                    // lambda the loop's final value.
                    int pos = i;
                    callbackEntry.callback.AddListener((eventData) => DebugCardDragged(pos));
                    dragTrigger.triggers.Add(callbackEntry);

                    handler.SetupForData(GlobalAppData.instance.unitsDictionary[data.uniqueID]);

                }

            }

            SelectedCards = new List<string>();
        } else {
            InitializeDeckHandler();

        }
    }

    /// <summary>
    /// When Level already holds a selection for the local player, a click on the level is turned
    /// into a drag of the selected card from its hand position.
    /// </summary>
    void HandlePlayerClicked(TSVector pos) {
        if (LockHandlingInputs)
            return;
        if (Level.Instance.CardsSelectedByLocalPlayer.Count <= 0)
            return;
        if (SelectedCards.Count <= 0) {
            Debug.LogError("Level thinks sth is selcted but array is empty!");
            return;
        }

        // Init dragging of a card that was selected in the cardmanager onto the Level
        int selectedCardPos = GetPosForCardId(SelectedCards[0]);
        CardDragged(selectedCardPos);
    }

    /// <summary>
    /// Yields twice, so the callback runs two frames after the coroutine starts.
    /// </summary>
    IEnumerator Co_WaitOneFrameBeforeExecute(Action callback) {
        // ISSUE: For some reason it NEEDS two frames to initialize properly on older devices
        yield return 0;
        yield return 0;

        callback();
    }

    /// <summary>
    /// Recursion skips inactive units until an active one is found or the list runs out, after
    /// which every call returns null.
    /// </summary>
    unitData getNextAvailableCard() {
        debugUnitCounter++;
        Debug.Log("debugUnitCounter: " + debugUnitCounter);
        if (debugUnitCounter >= GlobalAppData.instance.units.Count) {
            Debug.Log("not more Units in Game: " + debugUnitCounter);
            return null;
        }
        unitData data = GlobalAppData.instance.units[debugUnitCounter];
        if (data.bActive) {
            DebugCards.Add(data.uniqueID);
            Debug.Log("Added: " + data.uniqueID);
            return data;
        } else {
            Debug.Log("not active or cost == 0");
            return getNextAvailableCard();
        }
    }

    /**
     * Used to create new card data and handlers for UI
     */
    public void InitializeDeckHandler() {
        // Builds the deck from the non-empty unit ids of the current hand plus a non-empty special
        // unit. The deck size is the number of ids and the hand size is the number of card
        // handlers. For example, 8 ids with 4 handlers gives a shuffled cycle of 8: positions 0–3
        // are the hand and position 4 is the preview. The preview needs more ids than handlers.
        PlayerDeckHandler = new PlayerDeckHandler();

        // NOTE: Implicit assumption is that the first four card have their position in the array set
        List<string> playerDeck = new List<string>();
        GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs.ForEach(x => {
            if (x != null && x != string.Empty) {
                playerDeck.Add(x);
            }
        });
        HandData currentHand = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand];
        if (currentHand.specialUnitID != null && currentHand.specialUnitID != string.Empty) {
            playerDeck.Add(GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].specialUnitID);
        }

        PlayerDeckHandler.Setup(playerDeck, playerDeck.Count, CardHandlers.Count);

        SelectedCards = new List<string>();

        UpdateCardHandlers();
    }
    /**
     * Used on level restart to reinitialize
     */
    public void ShuffleCards() {
        // Needs InitializeDeckHandler to have run; the shuffle rebuilds the cycle from the stored
        // deck.
        PlayerDeckHandler.ShuffleCards();

        SelectedCards = new List<string>();

        UpdateCardHandlers();
    }

    /**
     * Called on creation of all players
     */
    void SetupForPlayer() {
        // Update reads Player's energy, so Player must be set by the time the game is running.
        Player = Level.Instance.GetPlayerForSlot(GameManager.Instance.PlayerFaction);
    }
    void Update() {
        if (!GameIsRunning || IsDebugHandler)
            return;

        foreach (var cardHandler in CardHandlers) {
            cardHandler.SetOverlayFillByEnergyAmount(Player.CurrentEnergyPoints);
        }
    }

    void UpdateCardHandlers() {
        // Handler i always shows hand slot i, so handler order fixes which card sits in each
        // position.
        for (int i = 0; i < CardHandlers.Count; i++) {
            IngameCardHandler current = CardHandlers[i];
            current.SetupForData(GlobalAppData.instance.unitsDictionary[PlayerDeckHandler.PlayerHand[i]]);
        }

        if (PreviewCardHandler != null)
            PreviewCardHandler.SetupForData(GlobalAppData.instance.unitsDictionary[PlayerDeckHandler.PreviewedCard]);
    }

    public void CardClicked(int selectedCardPos) {
        // Clicks are ignored during a drag or for positions the current limit does not allow.
        if (CardDragHandler.Instance.IsCurrentlyDragging)
            return;
        if (LimitUsableCards && !CardsAllowedToPlay.Contains(selectedCardPos))
            return;
        IngameUI.Instance.PlayerCommanderDisplayHandler.DeselectHeroUnit();

        bool selectState = UpdateSelectForCardAtPos(selectedCardPos);

        if (selectState) {
            Level.Instance.SelectCardForLocalPlayer(PlayerDeckHandler.PlayerHand[selectedCardPos]);
        } else {
            Level.Instance.ClearSelectedCardsByLocalPlayer();
        }

        LockHandlingInputs = false;
    }

    public void SetVisState(bool newPlayerHandVisState) {
        VisStateAnimator.SetBool("on", newPlayerHandVisState);
    }

    public void DebugCardClicked(int selectedCardPos) {
        Level.Instance.SelectCardForLocalPlayer(DebugCards[selectedCardPos]);
    }

    bool UpdateSelectForCardAtPos(int selectedCardPos) {
        bool selectState = true;
        for (int i = 0; i < CardHandlers.Count; i++) {
            IngameCardHandler currentHandler = CardHandlers[i];
            // For every other position the new state is false. For the clicked position it is the
            // opposite of its current state. Example: card 2 is selected and clicked again, so
            // every card ends unselected, SelectedCards is emptied and false is returned. Clicking
            // card 1 instead selects only card 1.
            bool newState = (i == selectedCardPos && !(currentHandler.CurrentCardSelectState == (i == selectedCardPos)));
            if (i == selectedCardPos) {
                selectState = newState;
            }
            currentHandler.SetSelectState(newState);
        }
        SelectedCards.Clear();
        if (selectState) {
            SelectedCards.Add(PlayerDeckHandler.PlayerHand[selectedCardPos]);
        }
        return selectState;
    }

    public void DeselectAllCards() {
        if (SelectedCards != null)
            SelectedCards.Clear();

        for (int i = 0; i < CardHandlers.Count; i++) {
            IngameCardHandler current = CardHandlers[i];
            current.SetSelectState(false);
        }
    }

    void UseUpCardWithId(string selectedCardId) {
        PlayerDeckHandler.HandleCardPlayed(selectedCardId);
        UpdateCardHandlers();
    }

    public void CardDragged(int pos) {
        if (CardDragHandler.Instance.IsCurrentlyDragging)
            return;
        if (LimitUsableCards && !CardsAllowedToPlay.Contains(pos))
            return;

        // An earlier selection is dropped first, so the dragged card becomes the single selection
        // set in CreateEntityInHandForCardPos.
        if (SelectedCards.Count > 0) {
            // Clean up as if this was a card played interface-wise
            // becuase he clicked playing it or deplayed it via dragging.
            Level.Instance.ClearSelectedCardsByLocalPlayer();
            DeselectAllCards();
        }

        // NOTE: Preload cardObj in entity manager so it can be played without already being there
        Vector3 dragStartPos = IngameUI.Instance.Canvas.worldCamera.WorldToScreenPoint(CardHandlers[pos].transform.position); // all required because the cards are childs of a layout group
        InputHandler.Instance.StartDragging(dragStartPos);
        IngameCardHandler currentHandler = CardHandlers[pos];
        CardDragHandler.Instance.RegisterDragCardObj(currentHandler.gameObject, DragDistanceType.Short);

        // only meant for units that are played manually via input (player hand)
        // IMPORTATNT: Create card after initiating drag because otherwise we might accidently pick up a card we didn't want
        CreateEntityInHandForCardPos(pos);
    }
    void CreateEntityInHandForCardPos(int selectedCardPos) {
        // Records the dragged id as the selection so HandleCardsPlayed can cycle it once Level
        // confirms the play.
        Level.Instance.AddEntityForPlayerInHand(PlayerDeckHandler.PlayerHand[selectedCardPos], GameManager.Instance.PlayerFaction);
        SelectedCards.Clear();
        SelectedCards.Add(PlayerDeckHandler.PlayerHand[selectedCardPos]);
    }
    /// <summary>
    /// Skips the allowed-position check and registers the card's parent object for the drag, unlike
    /// CardDragged.
    /// </summary>
    public void DebugCardDragged(int pos) {
        if (CardDragHandler.Instance.IsCurrentlyDragging) {
            return;
        }
        InputHandler.Instance.SetDragging(true, false, new Vector3());
        IngameCardHandler currentHandler = CardHandlers[pos];

        CardDragHandler.Instance.RegisterDragCardObj(currentHandler.transform.parent.gameObject, DragDistanceType.Short);
        CreateDebugEntityInHandForCardPos(pos);


    }
    void CreateDebugEntityInHandForCardPos(int selectedCardPos) {
        Level.Instance.AddEntityForPlayerInHand(DebugCards[selectedCardPos], GameManager.Instance.PlayerFaction);
    }

    /// <summary>
    /// Both arguments are ignored. The card cycled out is the one in SelectedCards, and an empty
    /// selection means the play was not started from this hand.
    /// </summary>
    void HandleCardsPlayed(List<string> ignoredList, int level) {
        if (SelectedCards == null || SelectedCards.Count == 0) // Compare to bool state in CardHandler that this is for
            return; // Wasn't called for the manager this handler belongs to
        UseUpCardWithId(SelectedCards[0]);

        DeselectAllCards();
    }

    void HandleCardsUnableToPlay(bool ignoreBool) {
        // A failed play leaves the hand unchanged and only clears the selection.
        DeselectAllCards();
    }

    public void SetLimitPlayableCards(bool newState, List<int> allowedCards) {
        LimitUsableCards = newState;
        CardsAllowedToPlay = allowedCards;
    }

    public void SetSpecificPlayerDeckCycle(List<string> cycle) {
        // The given list becomes the cycle as it is, so its first entries are shown as the hand
        // straight away.
        PlayerDeckHandler.SetPlayerDeckCycle(cycle);
        UpdateCardHandlers();
    }

    public void OnPointerDown() {
        LockHandlingInputs = true;
    }

    int GetPosForCardId(string cardId) {
        // If the id occurs more than once, result keeps whichever match the For callback reports
        // last.
        int result = -1;
        PlayerDeckHandler.PlayerHand.For((elementName, elementIndex) => {
            if (elementName == cardId) {
                result = elementIndex;
            }
        });

        if (result == -1) {
            throw new Exception("PlayerCardsHandler: There is no card in hand with id: " + cardId);
        }

        return result;
    }

}
