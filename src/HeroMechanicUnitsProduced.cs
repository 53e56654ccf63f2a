/*
 * Fills hero energy by the ByGenSpeed fill type whenever TargetPlayer raises
 * OnEntitySpawnedByUnit, subscribed during Setup.
 */
using UnityEngine;

public class HeroMechanicUnitsProduced : HeroMechanicBase
{
	public HeroMechanicUnitsProduced()
	{
	}

	public override void Setup (Player player, string commanderId)
	{
		base.Setup (player, commanderId);
		TargetPlayer.OnEntitySpawnedByUnit += HandleUnitProduced;
	}

	private void HandleUnitProduced ()
	{
		FillupHeroEnergie( FillUpType.ByGenSpeed, 0 );
	}
}
