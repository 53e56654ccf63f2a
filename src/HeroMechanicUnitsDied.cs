/*
 * Fills hero energy by the ByGenSpeed fill type whenever TargetPlayer raises OnOwnUnitDied,
 * subscribed during Setup.
 */
using UnityEngine;

public class HeroMechanicUnitsDied : HeroMechanicBase
{
	public HeroMechanicUnitsDied()
	{
	}

	public override void Setup (Player player, string commanderId)
	{
		base.Setup (player, commanderId);
		TargetPlayer.OnOwnUnitDied += HandleUnitDied;
	}

	private void HandleUnitDied (Player player)
	{
		FillupHeroEnergie( FillUpType.ByGenSpeed, 0 );
	}
}
