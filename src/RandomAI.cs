using UnityEngine;
using System.Collections.Generic;

/**
 * UnitAI contains all units, that can be played by the AI.
 */
public class UnitAI {
    public string uniqueID;
    public int level;
    public int cost;
    public UnitStatus info;

    public UnitAI() {
    }
}

/**
 * class that contains the AI. The SetupForPlayer method is called when the game starts in order to set up the initial hand (cardsInHand).
 * The AI is doing the following things:
 * 1. If the AI has not enough energy to play any card from its hand, the AI inreases the energie point target (nextCardAt), so that the AI waits a bit to play cards.
 * 2. If the AI has enough energy, it finds all playable cards from current hand and play a random card.
 *      After playing a card, the card in the queue will be added to the hand and a new random energie point target is calculated.
 * 3. It spawns the hero unit if possible.
 *      
 *  unit info:
 *       noraml      = 0,
 *       attacking   = 1,
 *       spawning    = 2,
 *       tank        = 3,
 *       debuff      = 4
 */
public class RandomAI {
    public PlayerSlot PlayerSlotToControl;
    private Player Player;
    private int cardPicked;
    public bool IsLongMap = false;

    private string[] cardIds;
    private int[] cardLevels;

    /// <summary>
    /// Energy threshold the AI waits for before trying a card; it needs more than this value, not
    /// just equal.
    /// </summary>
    private int nextCardAt = 9;
    private int lastCardPicked = 99;

    public bool Valid { get; set; }
    public bool Enabled { get; set; }
    public int arenaLevel = 1;
    private int cardsInHandAmount = 4;
    private List<UnitAI> cardsInHand = new List<UnitAI>();
    private List<UnitAI> cardsInQueue = new List<UnitAI>();

    //spawn spots with unit goals
    private Vector3[] defencePositions;
    private Vector3[] attackPositions;
    private Vector3[] normalPositions;
    private int lastDefencePos;

    public void SetupForPlayer(Player player) {
        arenaLevel = GlobalAppData.instance.getArenaLevel();
        Player = player;
        Player.PlayerLevel = arenaLevel;
        PlayerSlotToControl = player.Slot;
        //disable if ai does not need to play
        Enabled = true;
        getStartHand();
        // The long map uses a larger random spawn area in CreateRandomSpawnPos.
        IsLongMap = SceneManagerHelper.ActiveSceneName.Equals("OneVsOneLongMatch");
        generateSpawnSpots();
    }

    void generateSpawnSpots() {
        GameObject[] defSpots;
        defSpots = GameObject.FindGameObjectsWithTag("DefenceSpot");

        defencePositions = new Vector3[defSpots.Length];
        for (int i = 0; i < defSpots.Length; i++) {
            defencePositions[i] = defSpots[i].transform.position;
        }

        GameObject[] atkSpots;
        atkSpots = GameObject.FindGameObjectsWithTag("AttackSpot");

        attackPositions = new Vector3[atkSpots.Length];
        for (int i = 0; i < atkSpots.Length; i++) {
            attackPositions[i] = atkSpots[i].transform.position;
        }

        GameObject[] normSpots;
        normSpots = GameObject.FindGameObjectsWithTag("NormalSpot");

        normalPositions = new Vector3[normSpots.Length];
        for (int i = 0; i < normSpots.Length; i++) {
            normalPositions[i] = normSpots[i].transform.position;
        }
    }

    void getStartHand() {
        for (int i = 0; i < cardsInHandAmount; i++) {
            // Draws without replacement; the queue must hold at least cardsInHandAmount cards, or
            // Random.Range(0, 0) gives 0 and the indexer throws.
            int randomCardIndex = Random.Range(0, cardsInQueue.Count);
            cardsInHand.Add(cardsInQueue[randomCardIndex]);
            cardsInQueue.RemoveAt(randomCardIndex);
        }
    }

    void PickRandomCommander() {
        switch (Random.Range(0, 3)) {
            case 0:
            Player.HeroId = "cd_0_001";
            break;
            case 1:
            Player.HeroId = "cd_0_002";
            break;
            case 2:
            Player.HeroId = "cd_0_003";
            break;
            default:
            Player.HeroId = "cd_0_001";
            break;
        }
    }

    public void UpdateAI() {
        if (Player == null || !Enabled) {
            return;
        }

        //try to play hero unit
        if (Player.HeroEnergy >= 100 && !Player.HasHeroUnitOnField) {
            unitData heroUnit = GlobalAppData.instance.unitsDictionary[Player.HeroMechanic.HeroUnitForCurrentStage];
            UnitStatus status = (UnitStatus)System.Enum.Parse(typeof(UnitStatus), heroUnit.AIInfo);
            Level.Instance.AddEntitiesForPlayerAtPos(Player.HeroMechanic.HeroUnitForCurrentStage, PlayerSlotToControl, startPos(status), Player.PlayerLevel);
        }
        //play card
        if (Player.CurrentEnergyPoints > nextCardAt) {
            tryToPlayCard();
        }
    }

    Vector2 startPos(UnitStatus info) {
        Vector3 tempPos;
        tempPos = getPos(info);
        Vector2 pos = tempPos.ToVector2();
        return pos;
    }

    void tryToPlayCard() {
        List<UnitAI> validCards = new List<UnitAI>();
        foreach (UnitAI unit in cardsInHand) {
            if (unit.cost <= Player.CurrentEnergyPoints) {
                validCards.Add(unit);
            }
        }

        if (validCards.Count > 0) {
            int random = Random.Range(0, validCards.Count);
            UnitAI theUnit = validCards[random];
            //goes into the queue
            cardsInQueue.Add(validCards[random]);
            cardsInHand.Remove(theUnit);
            //put first card in queue in hand
            cardsInHand.Add(cardsInQueue[0]);
            cardsInQueue.RemoveAt(0);
            //play card
            playCard(theUnit);
            setNextCardAt();
        } else {
            // With nothing affordable, the threshold goes up one at a time so the AI waits for
            // more energy.
            nextCardAt++;
        }
    }

    void setNextCardAt() {
        // Integer Random.Range excludes the upper bound, so this gives 1 to 9.
        nextCardAt = Random.Range(1, 10);
        if (nextCardAt < Player.CurrentEnergyPoints) {
            setNextHigherEnergiePoints();
        }
    }

    void setNextHigherEnergiePoints() {
        nextCardAt++;
        // Climbs to the current energy but stops at 10. At 7 energy, a roll of 3 climbs to 7;
        // since play needs energy above the threshold, the AI waits for more energy.
        if (nextCardAt < Player.CurrentEnergyPoints && nextCardAt != 10) {
            setNextHigherEnergiePoints();
        }
    }

    void playCard(UnitAI unit) {
        Level.Instance.AddEntitiesForPlayerAtPos(unit.uniqueID, PlayerSlotToControl, startPos(unit.info), unit.level);
    }

    public void SpawnRandomUnit() //ONLY FOR THE NOT WORKING UNIT RESPAWN
    {
        string[] allIds = new string[] { "ud_2_01" };
        int index = Random.Range(0, allIds.Length);
        string id = allIds[index];
        Vector3 tempPos = CreateRandomSpawnPos();
        Vector2 pos = tempPos.ToVector2();
        Level.Instance.AddEntitiesForPlayerAtPos(id, PlayerSlotToControl, pos, 1);
    }

    Vector3 getPos(UnitStatus info) {
        Vector3 pos = Vector3.zero;
        //return random position, if no position is available
        if (attackPositions.Length == 0) {
            return CreateRandomSpawnPos();
        }
        if (info == UnitStatus.Attacking || info == UnitStatus.Tank) {
            pos = attackPositions[Random.Range(0, attackPositions.Length)];
        }
        if (info == UnitStatus.Normal || info == UnitStatus.Spawning) {
            int rnd = Random.Range(0, defencePositions.Length);
            //ensure that no unit spawns on the same position in two following spawns
            if (lastDefencePos == rnd && defencePositions.Length > 1) {
                pos = getPos(info);
            } else if (defencePositions.Length > 0) {
                lastDefencePos = rnd;
                pos = defencePositions[rnd];
            }
        }

        // Normal units end up on a normal spot, overriding the defence spot picked above; the
        // normal list must not be empty.
        if (info == UnitStatus.Normal) {
            pos = normalPositions[Random.Range(0, normalPositions.Length)];
        }

        // A zero position counts as no spot chosen, including a spot placed exactly at the origin.
        if (pos == Vector3.zero) {
            pos = CreateRandomSpawnPos();
        }
        return pos;
    }
    //Copy form RespawnerComponenet
    private Vector3 CreateRandomSpawnPos() {
        float maxXAxisOffset = 6f;
        float minYAxisOffset = 2f;
        float maxYAxisOffset = 13f;

        if (IsLongMap) {
            maxXAxisOffset = 8f;
            minYAxisOffset = 13f;
            maxYAxisOffset = 25f;
        }

        Vector3 result = Vector3.zero;
        // Float Random.Range includes both ends: x in [-6, 6] and y in [2, 13], or [-8, 8] and
        // [13, 25] on the long map.
        result.x = Random.Range(-maxXAxisOffset, maxXAxisOffset);
        result.y = Random.Range(minYAxisOffset, maxYAxisOffset);
        result.z = 0.1f;

        return result;
    }
}
