/// <summary>
/// Hero mechanic that adds hero energy equal to each spell damage amount the enemy player's units
/// receive. The enemy is looked up only when the level raises OnPlayersCreated, so Setup must run
/// before that event. Destroy removes the level subscription.
/// </summary>
public class HeroMechanicSpellDamageDone : HeroMechanicBase {
    public HeroMechanicSpellDamageDone() { }

    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        Level.Instance.OnPlayersCreated += SetupOnPlayersCreated;
    }

    private void SetupOnPlayersCreated()
    {
        PlayerSlot enemySlot = Player.GetEnemySlotForSlot(TargetPlayer.Slot);
        Player enemyPlayer = Level.Instance.GetPlayerForSlot(enemySlot);
        enemyPlayer.OnUnitReceivedSpellDamage += HandleSpellDamageDone;
    }

    void HandleSpellDamageDone(int damageAmount)
    {
        FillupHeroEnergie(FillUpType.ByRelativeAmount, damageAmount);
    }

    public override void Destroy()
    {
        Level.Instance.OnPlayersCreated -= SetupOnPlayersCreated;
    }
}
