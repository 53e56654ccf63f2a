/*
 * Shows one player's energy as a fill bar with dividers per energy point, a gain indicator, a
 * count label and an overlay for the cost of chosen cards. Start shows an empty normalized bar and
 * waits for the level to create players. SetupForPlayer then binds the local or enemy player and
 * subscribes to energy, max-energy and hand events. Energy changes update the fill, label, gain
 * indicator and cost colour; max-energy changes reposition the dividers; hand changes resize the
 * cost overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommandoPointsBar : FillBar
{
    /// <summary>
    /// Local binds the player in the local faction's slot; any other value binds the enemy slot.
    /// </summary>
    public PlayerClientType PlayerClientTypeToRepresent;
    private Player PlayerToRepresent;
    [SerializeField]
    private List<RectTransform> Splits;
    /// <summary>
    /// Max energy at the last SetSplits call, used to find which dividers to hide when it drops.
    /// </summary>
    private float PreviousMaxEnergyAmount;
    [SerializeField]
    private Text commandoPointTF;

    public GameObject GainEnergyIndicator;

    public UnitCostIndicatorData CostIndicatorData;

    public Animator VisAnimator;

    #region LifeTime
    void Start()
    {
        Level.Instance.OnPlayersCreated += SetupForPlayer;
        Init(0);
    }
    #endregion

    #region Init
    /// <summary>
    /// Until players exist the bar uses MaxValue 1, so the value is read as a fraction.
    /// </summary>
    private void Init(float value)
    {
        MaxValue = 1; // Is normalized value of current and max
        CurrentValue = value;
        UpdateFill();
    }

    private void SetupForPlayer()
    {
        if (PlayerClientTypeToRepresent == PlayerClientType.Local) // this bar represents the player that is on this mobile
            PlayerToRepresent = Level.Instance.GetPlayerForSlot(GameManager.Instance.PlayerFaction);
        else
        {
            PlayerToRepresent = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.PlayerFaction));
        }

        PlayerToRepresent.OnEnergyPointsChanged += UpdateFillWithCP;
        MaxValue = PlayerToRepresent.MaxEnergyPoints;
        // Dividers start from the initial max, before any max change arrives.
        PreviousMaxEnergyAmount = MaxValue;
        PlayerToRepresent.OnMaxEnergyChanged += HandleMaxEnergyChanged;
        // Both the in-hand and the selected-card counts drive the same cost overlay.
        Level.Instance.OnEntitiesInHandAmountChanged += HandleUnitsToPlayAmountChanged;
        Level.Instance.OnCardsSelectedAmountChanged += HandleUnitsToPlayAmountChanged;
    }

    private void HandleUnitsToPlayAmountChanged(int amount, int totalCosts)
    {
        bool isVisible = amount > 0;
        CostIndicatorData.IsVisible = isVisible;
        CostIndicatorData.TotalEnergyCosts = totalCosts;

        CostIndicatorData.Root.SetActive(isVisible);

        if (isVisible)
        {
            // The overlay's right anchor is the cost as a share of max energy: costs 3 with
            // MaxValue 10 put anchorMax.x at 0.3.
            float energyCostIndicatorRelativeAmount = (totalCosts / MaxValue);
            RectTransform rtr = (RectTransform)CostIndicatorData.ImgIndicator.transform;
            rtr.anchorMax = new Vector2(energyCostIndicatorRelativeAmount, 1);
        }
    }

    private void UpdateFillWithCP(float value)
    {
        if (commandoPointTF != null)
        {
            // The value is truncated for the label, so 4.7 shows "4".
            commandoPointTF.text = ((int)value).ToString();
        }

        CurrentValue = value;
        UpdateFill();

        // Toggle vis of the "gain energy" animation when player is already at max
        bool isVisible = !(CurrentValue >= PlayerToRepresent.MaxEnergyPoints);
        GainEnergyIndicator.gameObject.SetActive(isVisible);

        if (CostIndicatorData.IsVisible)
        {
            // The colour compares against the cost total stored by the last hand change and is
            // only refreshed when energy changes.
            if (CurrentValue >= CostIndicatorData.TotalEnergyCosts)
            {
                CostIndicatorData.ImgIndicator.color = CostIndicatorData.ColorEnoughEnergy;
            }
            else
            {
                CostIndicatorData.ImgIndicator.color = CostIndicatorData.ColorInsufficientEnergy;
            }
        }
    }
    #endregion

    #region Event Subscription
    private void HandleMaxEnergyChanged(float newAmount)
    {
        // Dividers are repositioned before MaxValue takes the new amount.
        SetSplits((int)newAmount);
        MaxValue = newAmount;
    }
    #endregion

    #region Private Class Methods
    /// <param name="amount"> == Amount of splits needed</param>
    private void SetSplits(int amount)
    {
        // amount segments need amount - 1 dividers, divider i sitting at (i + 1) / amount: amount
        // 4 puts them at 0.25, 0.5 and 0.75.
        for (int i = 0; i < amount - 1; i++)
        {
            if (Splits.Count - 1 < i)
            {
                // New dividers are clones of the first under the same parent, so Splits must hold
                // at least one entry.
                Splits.Add(Instantiate(Splits[0], Splits[0].transform.parent));
            }
            if (!Splits[i].gameObject.activeSelf)
            {
                Splits[i].gameObject.SetActive(true);
            }

            Splits[i].anchorMin = new Vector2((1 + i)*1f / amount, 0);
            Splits[i].anchorMax = new Vector2((1 + i)*1f / amount, 1);
        }

        // When max drops, dividers from index amount - 1 up to the old amount minus 2 are hidden:
        // going from 5 to 3 hides Splits[2] and Splits[3].
        if (amount < PreviousMaxEnergyAmount)
        {
            for (int i = amount; i < PreviousMaxEnergyAmount; i++)
            {
                Splits[i - 1].gameObject.SetActive(false);
            }
        }

        PreviousMaxEnergyAmount = amount;
    }
    #endregion

    #region Public Methods
    public void SetVisibility(bool newVisState)
    {
        // Showing and hiding the bar goes through the animator's "on" bool.
        VisAnimator.SetBool("on", newVisState);
    }
    #endregion

    #region LifeTime
    void OnDestroy()
    {
        // Takes HandleMaxEnergyChanged off the bound player and HandleUnitsToPlayAmountChanged off
        // the in-hand event.
        PlayerToRepresent.OnMaxEnergyChanged -= HandleMaxEnergyChanged;
        Level.Instance.OnEntitiesInHandAmountChanged -= HandleUnitsToPlayAmountChanged;
    }
    #endregion

    /// <summary>
    /// Inspector settings plus runtime state: IsVisible and TotalEnergyCosts are written by
    /// HandleUnitsToPlayAmountChanged and read by UpdateFillWithCP.
    /// </summary>
    [System.Serializable]
    public class UnitCostIndicatorData
    {
        public GameObject Root;
        public Image ImgIndicator;

        public Color ColorEnoughEnergy;
        public Color ColorInsufficientEnergy;

        public bool IsVisible;
        public int TotalEnergyCosts;
    }
}
