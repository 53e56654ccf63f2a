/*
 * Lays out the segmented hero energy meter for one player. Setup gives each bar a range between
 * consecutive hero charge thresholds and subscribes to the player's energy changes. Each change
 * refills all bars and sets the cooldown overlay on the hero unit icon from the first bar. While
 * deactivated through SetActivation, changes are ignored and the current energy is read again on
 * reactivation.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HeroEnergyBarsHandler : MonoBehaviour {

    public List<HeroEnergyBarElement> HeroEnergyBarElements;
    public PlayerClientType PlayerClientToRepresent;
    public Image ImgHeroUnitIconCD;

    Player TargetPlayer;
    bool IsActive = true;

    public void Setup(Player targetPlayer) {

        this.TargetPlayer = targetPlayer;
        this.TargetPlayer.OnHeroEnergyChanged += HandleHeroEnergyChanged;


        // iterate over thresholds and set up the fill range of each bar
        for (int i = 0; i < TargetPlayer.HeroMechanic.HeroChargeThresholds.Count; i++) {

            HeroEnergyBarElement barElement = HeroEnergyBarElements[i];

            float thresholdForStage = TargetPlayer.HeroMechanic.HeroChargeThresholds[i];
            float minFillValue = 0f;
            if (i > 0) {
                minFillValue = TargetPlayer.HeroMechanic.HeroChargeThresholds[i - 1];
            }


            barElement.Setup(minFillValue, thresholdForStage);

        }
		
        if(ImgHeroUnitIconCD != null) {
            ImgHeroUnitIconCD.fillAmount = 1f;
            ImgHeroUnitIconCD.gameObject.SetActive(true);
        }

        UpdateBarFillsForValue(TargetPlayer.HeroEnergy);
    }

    void HandleHeroEnergyChanged(float newValue) {
        if(IsActive == false) {
            return;
        }

        UpdateBarFillsForValue(newValue);
    }

    void UpdateBarFillsForValue(float newValue) {
        // iterate over bars and update fills
        foreach (HeroEnergyBarElement barElement in HeroEnergyBarElements) {
            barElement.UpdatForFill(newValue);
        }

        if (ImgHeroUnitIconCD != null) {
            // The overlay shrinks as the first bar fills, so the icon is fully uncovered once the
            // first threshold is reached.
            ImgHeroUnitIconCD.fillAmount = 1f - HeroEnergyBarElements[0].ImgFill.fillAmount;
        }
    }

    public void OnDestroy() {
        TargetPlayer.OnHeroEnergyChanged -= HandleHeroEnergyChanged;
    }

    public void SetActivation(bool newActivationState) {
        this.IsActive = newActivationState;
        if(newActivationState) {
            UpdateBarFillsForValue(TargetPlayer.HeroEnergy);
        }
    }
}
