/*
 * Shows the player's level, XP text and XP fill bar, and reacts to level-ups. UpdateXPDisplay
 * reads the level config and profile XP from GlobalAppData; when the level differs from the one
 * seen last time, it opens the level-up popup and raises OnLevelUp, which forwards to an analytics
 * handler attached in Awake and removed in OnDestroy. AddXP animates a count toward a target on a
 * repeating invoke, calling UpdateXPDisplay each tick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class XPDisplayHandler : MonoBehaviour
{
    [SerializeField] private Text lvlTF;
    [SerializeField] private Text xpTF;
    [SerializeField] private Image xpFillBar;

    private int xpAmount;
    private int xpIncrease;
    private int targetXP;
    /// <summary>
    /// Zero means no level has been seen yet, so the first update only records the level.
    /// </summary>
    private int previousLevel = 0;
    private float lerpVal = 0.0f;

    private const float interval = 0.05f;
    private bool bUpdating = false;

    /// <summary>
    /// Starts with an empty handler, so Invoke never meets a null event.
    /// </summary>
    private event Action<int> OnLevelUp = (int newLevel) => { };

    private void Awake()
    {
        OnLevelUp += AlmeliaDDNAManager.OnLevelUp;
    }

    private void OnDestroy()
    {
        OnLevelUp -= AlmeliaDDNAManager.OnLevelUp;
    }

    public void UpdateXPDisplay(float xp = -1f)
    {
        playerLevelConfig currLevelBonusInfo = GlobalAppData.instance.GetPlayerLevelInfo();

        // In the first time this page loads the previous level wouldn't have been set - set it here.
        if (currLevelBonusInfo != null && previousLevel == 0)
        {
            previousLevel = currLevelBonusInfo.playerLevel;
        }
        // Otherwise, compare with the last level we had when the page updated the last time,
        // and trigger the events in case if we have levelled up
        else if (currLevelBonusInfo != null && previousLevel != currLevelBonusInfo.playerLevel)
        {
            UIManager.instance.openPlayerLevelUpPopup();
            OnLevelUp.Invoke(currLevelBonusInfo.playerLevel);
            previousLevel = currLevelBonusInfo.playerLevel;
        }

        // A missing level config is shown as max level with a full bar.
        if (currLevelBonusInfo == null)
        {
            lvlTF.text = "MAX";
            xpTF.text = string.Empty;
            xpFillBar.fillAmount = 1f;
        }
        else
        {
            lvlTF.text = currLevelBonusInfo.playerLevel.ToString();
            xpTF.text = GlobalAppData.instance.playerProfile.xp.ToString() + " / " + currLevelBonusInfo.xpNext;
            // Progress inside the current level. Example: xp 150, base 100, next 200 gives (150 −
            // 100) / (200 − 100) = 0.5.
            float num = (float)(GlobalAppData.instance.playerProfile.xp - currLevelBonusInfo.xpBase) / (float)(currLevelBonusInfo.xpNext - currLevelBonusInfo.xpBase);
            xpFillBar.fillAmount = num;
        }
    }

    public void AddXP(int amount)
    {
        // Calls made while an animation runs are dropped, not queued.
        if (bUpdating)
        {
            Debug.LogWarning("TRYING TO UPDATE XP ON HEADER WHILE IT IS ALREADY ANIMATING");
            return;
        }
        bUpdating = true;
        xpIncrease = amount;
        targetXP = xpAmount + xpIncrease;
        // CountUpXP runs every 0.05 s, raising lerpVal by the same amount each tick until it
        // reaches 1.
        InvokeRepeating("CountUpXP", interval, interval);
    }

	private void CountUpXP()
    {
        lerpVal += interval;

        float number = Mathf.Lerp(xpAmount, targetXP, lerpVal);
        UpdateXPDisplay(number);
        if (lerpVal >= 1f)
        {
            bUpdating = false;
            // The reached target becomes the base for the next AddXP.
            xpAmount = targetXP;
            targetXP = 0;
            CancelInvoke("CountUpXP");
        }
    }
}
