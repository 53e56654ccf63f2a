/// <summary>
/// Hero mechanic that charges hero energy whenever the player's units shoot. The weapon's effect
/// value is squared and multiplied by its burst count, so value 10 with burst 2 adds a relative
/// 200.
/// </summary>
public class HeroMechanicDamageDone : HeroMechanicBase {
    public HeroMechanicDamageDone() { }

    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnUnitShooting += HandleDamageDone;
    }

    private void HandleDamageDone(Entity attacker, Entity iAlsoDontCare, float notEnoughDamage, WeaponConfig weaponConf)
    {
        float normalDamageFromWeapon = weaponConf.WeaponEffectDefinition.EffectValue;
        float damageDealt = normalDamageFromWeapon * normalDamageFromWeapon * weaponConf.BurstCount;
        FillupHeroEnergie(FillUpType.ByRelativeAmount, damageDealt);
    }
}
