/*
 * Shows a card's progress toward its next upgrade as an owned/required count and a fill bar, and
 * flags cards that can be upgraded now. Initialise hides the whole widget for unowned cards,
 * negative-rarity cards and cards at the maximum level.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeDisplay : MonoBehaviour {
    [SerializeField]
    private Image upgradeIcon;
    [SerializeField]
    private GameObject upgradebarHighlight;
    [SerializeField]
    private Image fillbarGraphic;
    [SerializeField]
    private Text upgradeTF;
    [SerializeField]
    private Animator cardAnimator;

    [SerializeField]
    private LocalisationEntry levelLocalisation;

    /// <summary>
    /// Costs come from the upgrade table for the unit's rarity at the card's current level. For
    /// example, 7 owned of 10 needed shows "7 / 10" with fill 0.7. With 12 of 10 the fill clamps to
    /// 1, and the upgrade icon, the highlight and the animator's updateReady flag turn on.
    /// </summary>
    public void Initialise(string id)
    {
        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(id))
        {
            UpgradeInformation running = GlobalAppData.instance.GetUpgradeInfo(id);
            if(running.unit.rarity < 0)
            {
                gameObject.SetActive(false);
                return;
            }
            if (running.cardInfo.level < GlobalAppData.instance.upgrades[running.unit.rarity].MaxLevel)
            {
                gameObject.SetActive(true);
                UpgradeCostData cost = GlobalAppData.instance.upgrades[running.unit.rarity].upgradeCosts[running.cardInfo.level];
                upgradeTF.text = running.cardInfo.owned.ToString() + " / " + cost.cardCost.ToString();
                fillbarGraphic.fillAmount = Mathf.Clamp01((float)running.cardInfo.owned / cost.cardCost);
                if (running.cardInfo.owned >= cost.cardCost)
                {
                    upgradeIcon.gameObject.SetActive(true);
                    if (upgradebarHighlight != null)
                    {
                        upgradebarHighlight.SetActive(true);
                    }

                    if(cardAnimator != null)
                    {
                        cardAnimator.SetBool("updateReady", true);
                    }
                }
                else
                {
                    upgradeIcon.gameObject.SetActive(false);
                    if (upgradebarHighlight != null)
                    {
                        upgradebarHighlight.SetActive(false);
                    }

                    if (cardAnimator != null)
                    {
                        cardAnimator.SetBool("updateReady", false);
                    }
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// CardHandler calls this for blank slots, opponent cards and some unowned cards.
    /// </summary>
    public void InitialiseBlank()
    {
        gameObject.SetActive(false);
    }
}
