/*
 * Turns damage taken by TargetPlayer's units into hero energy through the ByRelativeAmount fill
 * type, subscribed during Setup.
 */
using UnityEngine;

public class HeroMechanicUnitsReceiveDamage : HeroMechanicBase
{
	public HeroMechanicUnitsReceiveDamage()
	{
	}

	public override void Setup (Player player, string commanderId)
	{
		base.Setup (player, commanderId);
		TargetPlayer.OnUnitDamaged += HandleUnitDamaged;
	}

	private void HandleUnitDamaged (Entity entityDamaged, float damageAmount, bool isSelfDamage)
	{
		// Self-inflicted damage yields no energy.
		if(isSelfDamage) return;

		// Buildings and spell entities count double, so 30 damage fills as 60.
		if( entityDamaged.Model.EntityConfig.UnitType == UnitType.Building || entityDamaged.Model.EntityConfig.EntityType == EntityType.Spell )
		{
			float buildingDamageMultiplicator = 2;
			float modifiedAmount = damageAmount * buildingDamageMultiplicator;
			FillupHeroEnergie( FillUpType.ByRelativeAmount, modifiedAmount );
		}
		else
		{
			FillupHeroEnergie( FillUpType.ByRelativeAmount, damageAmount );
		}
	}

}
