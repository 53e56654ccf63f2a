/*
 * Central HUD controller for a match, reached through the static Instance set in Awake. It spawns
 * dynamic elements (health bars, deploy timers, energy pop-ups, conquer bars, indicators, hangar
 * and unit info panels) from the prefabs configured per DynamicUIElementType. Health bars, deploy
 * timers and indicators are kept in lists so they can be found by entity and removed. Visibility
 * toggles are forwarded to the commander panels, the card hand, the timer and other HUD parts.
 * Battle point counters are wired once Level reports that players exist, and counter P1 always
 * shows the local player's side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector entry that maps an element type to its prefab and to the RectTransform new instances
/// are parented under; only the first entry with a matching Type is used.
/// </summary>
[Serializable]
public class UIElementConfig
{
    public DynamicUIElementType Type;
    public GameObject Prefab;
    public RectTransform RootPos;
}

public class IngameUI : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake so other components can use Instance from their Start; with two instances,
    /// the last one to wake wins.
    /// </summary>
    static IngameUI _instance;

    [SerializeField]
    GameObject SpawnAreaIndicator;

    public List<UIElementConfig> UIElementConfigs;

    [SerializeField]
    Text BattlePointCounterP1;
    [SerializeField]
    Text BattlePointCounterP2;

    public static IngameUI Instance
    {
        get { return _instance; }
    }

    public PlayerCardsHandler PlayerCardsHandler;
    public GameObject PlayerCardsBackDrop;

    public HeroDisplayHandler PlayerCommanderDisplayHandler;
    public HeroDisplayHandler EnemyCommanderDisplayHandler;
    public GameTimer Timer;
    public CommandoPointsBar CommandPointsBar;

    public List<GameObject> GameIntroElementGOs;
    public GameObject BattlePointersGO;
    public GameObject GameOverScreen;

    List<IndicatorUIElement> Indicators;

    private void Awake() {
        _instance = this;
    }

    public Canvas Canvas;

    /// <summary>
    /// Created in Start, so the create and remove methods require Start to have run.
    /// </summary>
    List<HealthBar> HealthBars;
    List<DeployTimer> DeployTimers;
    
    private void Start() {
        HealthBars = new List<HealthBar>();
        Indicators = new List<IndicatorUIElement>();
        DeployTimers = new List<DeployTimer>();

        // Without a Level the battle point counters are never wired.
        if(Level.Instance != null) {
            Level.Instance.OnPlayersCreated += OnPlayerLoaded;
        }
        
        DialogUIHandler.Instance.Setup();
    }

    void OnPlayerLoaded()
    {
        Level.Instance.Player1.OnBattlePointsAmountChanged += OnRefreshBattlePointsForP1;
        Level.Instance.Player2.OnBattlePointsAmountChanged += OnRefreshBattlePointsForP2;


    }

    /// <summary>
    /// Counter P1 always shows the local player's points: when the local faction is Player2,
    /// Player1's points go to counter P2 instead.
    /// </summary>
    void OnRefreshBattlePointsForP1(int newValue)
    {
        if(GameManager.Instance.PlayerFaction == PlayerSlot.Player1)
        {
            BattlePointCounterP1.text = newValue.ToString();
        }
        else
        {
            BattlePointCounterP2.text = newValue.ToString();
        }
    }

    void OnRefreshBattlePointsForP2(int newValue)
    {
        if (GameManager.Instance.PlayerFaction == PlayerSlot.Player1)
        {
            BattlePointCounterP2.text = newValue.ToString();
        }
        else
        {
            BattlePointCounterP1.text = newValue.ToString();
        }
    }

	// update color, if active faction changed
    public void UpdateHPBarColorForEntity(Entity entity) {
        // The entity must have a bar made by CreateHealthBarForEntity, since Find returns null
        // otherwise.
        HealthBar bar = HealthBars.Find(x => x.ObservedEntity == entity);

        bar.UpdateColor(entity.Model.PlayerSlotBelongingTo);
    }
    
    private void Update() {

    }


    #region HealthBars

    public void CreateHealthBarForEntity(Entity entity, HPBarDestroyType destroyType, bool useOffset = true, bool showHPText = false) {
        // resetScale is false, so the bar keeps the scale it gets from parenting, unlike the other
        // elements.
        GameObject healthBarObj = CreateUIElementAtRoot(DynamicUIElementType.HealthBar, false);
        HealthBar healthBar = healthBarObj.GetComponent<HealthBar>();

        // setup healthbar offset individually
        if(useOffset) {
            // follows the entity positioning constantly and displays the position with the given offset
            int healthBarVerticalOffset = -30;
            healthBar.Offset = new Vector2(0, healthBarVerticalOffset);
        }

        healthBar.SetupForEntity(entity, destroyType, showHPText: showHPText);
        HealthBars.Add(healthBar);
    }

    public void RemoveHealthBarForEntity(Entity entity) {
        // An entity that has no bar is ignored.
        HealthBar healthBar = this.HealthBars.Find(x => x.ObservedEntity == entity);
        if(healthBar != null) {
            RemoveHealthBar(healthBar);
        }
    }

    /// <summary>
    /// GameObject.Destroy takes effect at the end of the frame, so the bar leaves the list first
    /// and later lookups in the same frame cannot return it.
    /// </summary>
    public void RemoveHealthBar(HealthBar healthBar) {
        HealthBars.Remove(healthBar);
        GameObject.Destroy(healthBar.gameObject);
    }
    #endregion


    #region DeployTimers

    /// <summary>
    /// Timers are tracked so RemoveDeployTimerForEntity can find them later by entity.
    /// </summary>
    public void CreateDeployTimerForEntity(Entity entity, bool useOffset = true)
    {
        GameObject deployTimeObj = CreateUIElementAtRoot(DynamicUIElementType.DeployTimer);
        DeployTimer timer = deployTimeObj.GetComponent<DeployTimer>();

        timer.SetupForEntity(entity);
        DeployTimers.Add(timer);
    }

    public void RemoveDeployTimer(DeployTimer deployTimer)
    {
        DeployTimers.Remove(deployTimer);
        GameObject.Destroy(deployTimer.gameObject);
    }

    public void RemoveDeployTimerForEntity(Entity entity)
    {
        DeployTimer timer = this.DeployTimers.Find(x => x.ObservedEntity == entity);
        if (timer != null)
        {
            RemoveDeployTimer(timer);
        }
    }

    #endregion


    #region EnergyElement
    /// <summary>
    /// Energy pop-ups, conquer bars, hangar and unit info elements go into no list, so this class
    /// offers no way to remove them.
    /// </summary>
    public void CreateEnergyElement(Vector2 pos, PlayerSlot slot, int value) {
        GameObject elementObj = CreateUIElementAtRoot(DynamicUIElementType.EnergyPoints);
        EnergyCostsElement element = elementObj.GetComponent<EnergyCostsElement>();
        element.Setup(pos, value);
        element.Play(slot);
    }
    #endregion

    #region ConquerBar


    public void CreateConquerBarForEntity(Entity ownEntity) {
        GameObject element = CreateUIElementAtRoot(DynamicUIElementType.ConquerBar);
        ConquerBarElement conquerBar = element.GetComponent<ConquerBarElement>();
        conquerBar.Setup(ownEntity);
    }
    #endregion

    #region Indicators

    public IndicatorUIElement CreateIndicatorAtPos(RectTransform pos) {
        GameObject indicatorObj = CreateUIElementAtRoot(DynamicUIElementType.Indicator);
        IndicatorUIElement indicator = indicatorObj.GetComponent<IndicatorUIElement>();
        indicator.Setup(pos);

        this.Indicators.Add(indicator);
        return indicator;
    }

    public IndicatorUIElement CreateIndicatorForEntity(Entity targetEntity) {
        GameObject indicatorObj = CreateUIElementAtRoot(DynamicUIElementType.Indicator);
        IndicatorUIElement indicator = indicatorObj.GetComponent<IndicatorUIElement>();
        indicator.Setup(targetEntity);

        this.Indicators.Add(indicator);
        return indicator;
    }

    /// <summary>
    /// Destroyed indicators compare equal to null in Unity and are skipped; clearing afterwards
    /// drops every reference, including those.
    /// </summary>
    public void RemoveAllIndicators() {
        foreach(IndicatorUIElement indicator in Indicators) {
            if(indicator == null) continue;
            indicator.Remove();
        }

        Indicators.Clear();
    }
    #endregion

    #region Hangars
    public void CreateHangarUIElement(Entity targetEntity) {
        GameObject hangarObj = CreateUIElementAtRoot(DynamicUIElementType.Hangar);

        HangarUIElement hangarElement = hangarObj.GetComponent<HangarUIElement>();

        hangarElement.Setup(targetEntity);
    }
    #endregion

    #region UnitInfo
    /// <summary>
    /// The offset is assigned before Setup runs.
    /// </summary>
    public void CreateUnitInfoUIElement(Entity targetEntity, Vector2 horizontalOffset) {
        GameObject hangarObj = CreateUIElementAtRoot(DynamicUIElementType.UnitInfo);

        UnitInfoElementHandler infoElementHandler = hangarObj.GetComponent<UnitInfoElementHandler>();
        infoElementHandler.UnitOffset = horizontalOffset;
        infoElementHandler.Setup(targetEntity);
    }
    #endregion

    #region Visibility methods
    /// <summary>
    /// The hand and its backdrop share one state, and the local commander panel takes the other.
    /// </summary>
    public void SetPlayerUIVisibility(bool newPlayerHandVisState, bool newPlayerCommanderVisState) {
        // commander panels
        this.PlayerCardsHandler.SetVisState(newPlayerHandVisState);
        this.PlayerCardsBackDrop.GetComponent<Animator>().SetBool("on", newPlayerHandVisState);
        this.PlayerCommanderDisplayHandler.SetActivation(newPlayerCommanderVisState);
    }

    public void SetTimerVisibility(bool newTimerVisState) {
        this.Timer.SetVizActivation(newTimerVisState);
    }

    public void SetEnemyCommanderVisState(bool newVisState) {
        this.EnemyCommanderDisplayHandler.SetActivation(newVisState);
    }

    public void SetEnergyBarVisibility(bool newVisState) {
        this.CommandPointsBar.SetVisibility(newVisState);
    }

    public void SetIntroVisibility(bool newVisState) {
        foreach (GameObject go in GameIntroElementGOs) {
            go.SetActive(newVisState);
        }
    }

    public void SetBattlePointerVisibility(bool newVisState) {
        this.BattlePointersGO.GetComponent<Animator>().SetBool("on", newVisState);
    }

    public void SetGameOverScreenVisibility(bool newVisState) {
        this.GameOverScreen.SetActive(newVisState);
    }
    #endregion

    #region UIElementSetup

    /// <summary>
    /// Generic method to populate an dynamic UI element based
    /// on the given DynamicUIElementType param.
    /// The element is instantiated from the configured prefab
    /// and parented to the configured root.
    /// </summary>
    GameObject CreateUIElementAtRoot(DynamicUIElementType type, bool resetScale = true) {
        // get prefab for the given type
        UIElementConfig config = this.UIElementConfigs.Find(x => x.Type == type);
        // A missing config throws instead of returning null, so callers use the result without
        // checks.
        if(config == null) {
            throw new System.Exception("IngameUI: Missing dnymaic ui element config for type: "+type);
        }
        GameObject instance = GameObject.Instantiate(config.Prefab);
        // SetParent with no second argument keeps the world transform, which changes local scale
        // under a scaled root; the reset below brings it back to 1.
        instance.transform.SetParent(config.RootPos.transform);

        // reset scale always - parenting changes scale from overriden single prefab sizes
        if(resetScale) {
            // The cast requires the prefab root to carry a RectTransform.
            var rectTransform = instance.transform as RectTransform;
            rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }

        return instance;
    }
    #endregion
}
