/*
 * Pairs a weapon effect definition with the player slot dealing it.
 */
using Warzone.System;

public class WeaponEffect
{
    public PlayerSlot SlotDealingEffect;
    public WeaponEffectDefinition WeaponEffectDefinition;
}
