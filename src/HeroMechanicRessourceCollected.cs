/*
 * Hero mechanic that adds the same relative amount of hero energy each time the player gains
 * energy, and disables the base IncreaseHeroEnergie stat mod.
 */
using UnityEngine;

public class HeroMechanicRessourceCollected : HeroMechanicBase
{
    public HeroMechanicRessourceCollected() { }

    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnEnergyFilledUp += HandlePlayerGainedEnergy;
    }

    public override void IncreaseHeroEnergie() { }

    private void HandlePlayerGainedEnergy(float energyGained)
    {
        FillupHeroEnergie(FillUpType.ByRelativeAmount, energyGained);
    }
}
