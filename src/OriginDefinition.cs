/*
 * Value type recording where a stat mod or effect came from, with Type telling which other fields
 * are filled. Each factory sets Type and its matching fields and leaves the rest at their
 * defaults.
 */
using UnityEngine;

public struct OriginDefinition{
	public OriginType Type;
	
	public Player OriginPlayer;
	public Entity OriginBehaviourEntity;
	public WeaponEffectDefinition OriginWeaponEffectDef;
	
	public string BehaviourId;
	
	/// <summary>
	/// Undefined origin, with every other field at its default.
	/// </summary>
	public static OriginDefinition GetStandardUndefinedOrigin(){
		return new OriginDefinition() {
			Type = OriginType.Undefined
		};
	}
	
	/// <summary>
	/// Behaviour origin keyed by the behaviour id and the entity running it.
	/// </summary>
	public static OriginDefinition GetStandardBehaviourOrigin(string behaviourId, Entity behaviourEntity){
		return new OriginDefinition() {
			Type = OriginType.Behaviour,
			BehaviourId = behaviourId,
			OriginBehaviourEntity = behaviourEntity
		};
	}
	
	public static OriginDefinition GetStandardPlayerOrigin(Player player){
		return new OriginDefinition() {
			Type = OriginType.Player,
			OriginPlayer = player
		};
	}
	
	public static OriginDefinition GetStandardWeaponEffectOrigin(WeaponEffectDefinition weaponEffectDef,
																	 Entity sourceEntity,
																	 Player playerDealingDamage){
		
		return new OriginDefinition(){
			Type = OriginType.WeaponEffect,
			OriginWeaponEffectDef = weaponEffectDef,
			OriginPlayer = playerDealingDamage
		};
	}
}
