/*
 * Builds a runtime EntityConfig from a unitData record that is looked up in GlobalAppData by unit
 * id, at either a player's card level or a given level. GetConfigFromUnitData copies plain fields
 * and parses enum strings. It also expands colon-separated id lists: attacks become WeaponConfigs,
 * or a single SpellConfig for spells, and stat mod ids become StatModDefinitions. Each attack
 * resolves its effect through GetWeaponDefinitionForId. That method flattens the matching damage
 * or heal record into a string-keyed dictionary with level-scaled totals added, then reads values
 * back by key. An effect id found in neither the attacks nor the heals table throws.
 */
using System.Collections.Generic;
using System;
using TrueSync;
using Warzone;
using Warzone.Helper;

public class EntityConfig
{
	#region fields

	public string UniqueID;
	/// <summary>
	/// GetConfigFromUnitData overwrites this default of 1 with data.count.
	/// </summary>
	public int Count = 1;
	public string Name;
	public UnitType UnitType;
	public CardType CardType;
	public EntityType EntityType;
	public int Level;
	public FP DeployTime;
	public int CPCost;
	public FP MoveSpeed;
	public int MaxHealth;
	public FP LifeTime;
	public int AggroRange;
	/// <summary>
	/// Set only for Healthpoints or Base entities that have attacks, where it is copied from the
	/// primary weapon; otherwise it keeps its default value.
	/// </summary>
	public UnitType AggroTypes;
	public WeaponTargetType WeaponTargetType;
	public float Weight;
	public string prefabId;

	/// <summary>
	/// Keyed by Primary or Secondary, so it holds at most two weapons. It is an empty dictionary
	/// when the unit has no attacks, and stays null when a unit with attacks is a Spell or any type
	/// other than Healthpoints or Base.
	/// </summary>
	public Dictionary<WeaponType, WeaponConfig> WeaponConfigs;
	/// <summary>
	/// Null rather than empty when the unit lists no stat mod ids.
	/// </summary>
	public List<StatModDefinition> StatModEffects;
	/// <summary>
	/// Only Spell entities with a non-empty attacks string get a value here.
	/// </summary>
	public WeaponConfig SpellConfig;

	public string SpawnUnitId;
	public int SpawnLevel;
	public string OnDeathUnitSpawnId;

	public string AIInfo;

	public int MaxMinions;
	public float MoveMinDistance;

	public WeaponEffectDefinition OnDeathDamageDef;
	/// <summary>
	/// Set, together with OnDeathDamageDef, only when onDeathDamageID is non-empty; otherwise it
	/// stays 0.
	/// </summary>
	public float DeathDamageDelay;
	#endregion

	#region methods

	/// <summary>
	/// Uses the level stored for this unit in the player's card collection, so both the units
	/// dictionary and the collection must contain unitId.
	/// </summary>
	public static EntityConfig GetConfigForUnitId(string unitId, ProfileData playerProfile) {
		unitData data = GlobalAppData.instance.unitsDictionary[unitId];
		return GetConfigFromUnitData(data, playerProfile.cardCollection[unitId].level);
	}
	public static EntityConfig GetConfigForUnitId(string unitId, int unitLevel) {
		unitData data = GlobalAppData.instance.unitsDictionary[unitId];
		return GetConfigFromUnitData(data, unitLevel);
	}

	/// <summary>
	/// Assembles the config field by field. MaxHealth and SpawnLevel are level-scaled through the
	/// unitData helpers, and level is also passed to every weapon, effect and stat mod built here.
	/// </summary>
	public static EntityConfig GetConfigFromUnitData(unitData data, int level) {
		EntityConfig config = new EntityConfig ();

		config.UniqueID = data.uniqueID;

		config.Name = data.name;
		config.Level = level;

		config.UnitType = EnumHelper.ParseValue<UnitType> (data.unitType);
		config.EntityType = EnumHelper.ParseValue<EntityType> (data.entityType);

		config.Count = data.count;
		config.DeployTime = (FP)data.deployTime;
		config.CPCost = data.cost;
		config.MoveSpeed = (FP)data.moveSpeed;
		config.MaxHealth = data.TotalMaxHealth(level);
		config.LifeTime = (FP)data.lifetime;
		config.AggroRange = data.aggroRange;
		config.WeaponTargetType = EnumHelper.ParseValue<WeaponTargetType> (data.weaponTargetType);
		config.Weight = data.weight;

		config.CardType = EnumHelper.ParseValue<CardType> (data.cardType);

		config.SpawnUnitId = data.spawnUnitId;
		config.prefabId = data.prefabId;
		config.SpawnLevel = data.TotalSpawnLevel(level);

		config.MaxMinions = data.maxMinions;
		config.AIInfo = data.AIInfo;

		config.MoveMinDistance = data.stopAtRange;

		config.OnDeathUnitSpawnId = data.onDeathUnitSpawnID;

		// With no attacks, the weapon dictionary is empty instead of null and there is no spell
		// config.
		if (data.attacks == null || data.attacks == string.Empty) {
			config.WeaponConfigs = new Dictionary<WeaponType, WeaponConfig> ();
			config.SpellConfig = null;
		} else {
			
			if ((config.EntityType == EntityType.Healthpoints) || (config.EntityType == EntityType.Base)) {
				config.WeaponConfigs = new Dictionary<WeaponType, WeaponConfig> ();

				// Split always returns at least one id for a non-empty string, so index 0 always
				// fills the Primary slot that AggroTypes reads below. For "a:b", a becomes Primary
				// and b becomes Secondary.
				string[] attackIds = data.attacks.Split(':');

				for (int i = 0; i < attackIds.Length; i++) 
				{
					string attackId = attackIds[i];
					WeaponConfig newConfig = GetAttackConfigForId(attackId, i, false, level);
					// Only one weapon is kept per type, so a later secondary attack replaces an
					// earlier one.
					config.WeaponConfigs[newConfig.WeaponType] = newConfig;
				}

				//Aggrotype is the type of the first weaponTargetId.
				config.AggroTypes = config.WeaponConfigs[WeaponType.Primary].AttackTargetTypes;
			} else if (config.EntityType == EntityType.Spell) {

				// A spell's attacks string is used whole as one id and is not split on ':'.
				string spellAttackId = data.attacks;
				config.SpellConfig = GetAttackConfigForId(spellAttackId, 0, true, level);
			}
		}

		if (data.statModEffects == null || data.statModEffects == string.Empty) {
			config.StatModEffects = null;
		} else {
			config.StatModEffects = new List<StatModDefinition>();
			string[] statModIds = data.statModEffects.Split(':');

			foreach (string single_statModId in statModIds) {
				// Each stat mod is resolved with a base value of 1 and the unit's level.
				StatModDefinition newstatModDef = StatModData.GetStatModDefForId(single_statModId, 1, level);
				config.StatModEffects.Add(newstatModDef);
			}
		}

		if (!string.IsNullOrEmpty(data.onDeathDamageID)) {
			config.OnDeathDamageDef = GetWeaponDefinitionForId(data.onDeathDamageID, false, level);
			config.DeathDamageDelay = data.OnDeathDamageDelay;
		}

		return config;
	}
	/// <summary>
	/// Builds one weapon from the weapons table. attackIndex only decides Primary (0) versus
	/// Secondary (anything above 0), and isSpell is passed on to the effect definition.
	/// </summary>
	static WeaponConfig GetAttackConfigForId(string attackId, int attackIndex, bool isSpell, int level) {
		attackData currentData = GlobalAppData.instance.weaponsDictionary[attackId];

		List<string> targetFilter = null;
		// A missing targetFilter stays null, not an empty list.
		if (currentData.targetFilter != null) {
			targetFilter = new List<string>(currentData.targetFilter.Split(':'));
		}

		WeaponConfig conf = new WeaponConfig {
			WeaponType = (attackIndex > 0) ? WeaponType.Secondary : WeaponType.Primary,
			AttackType = GetAttackTypeFromString(currentData.attackTypes),
			AttackRange = (FP)currentData.range,
			MinAttackRange = currentData.minRange,
			AttackSpeed = (FP)currentData.attackSpeed,
			TurretRotationSpeed = (FP)currentData.rotationSpeed,
			AttackTargetTypes = UnitType.None,
			WeaponEffectDefinition = GetWeaponDefinitionForId(currentData.actionDataID, isSpell, level),
			BurstFrequenz = currentData.burstFrequenz,
			TargetFilter = targetFilter,
			TargetFilterType = EnumHelper.ParseValue<TargetFilterType>(currentData.targetFilterType),
			AttackWhenNeutral = currentData.bAttackWhenNeutral,
			BurstCount = currentData.burstCount,
			Resettable = currentData.isResetable,
			PlayerSideFilter = DeserializationHelper.GetParsedListFromSerializedList<PlayerSlot>(currentData.playerSideFilter)
		};
		// Target types start at None and gain one flag per enabled switch; building plus air gives
		// Building | Air.
		if (currentData.bAttackBuilding) {
			conf.AttackTargetTypes |= UnitType.Building;
		}
		if (currentData.bAttackAir) {
			conf.AttackTargetTypes |= UnitType.Air;
		}
		if (currentData.bAttackGround) {
			conf.AttackTargetTypes |= UnitType.Ground;
		}

		return conf;
	}
	/// <summary>
	/// Combines colon-separated attack type names into one flag value, starting from None; "A:B"
	/// yields A | B.
	/// </summary>
	static AttackType GetAttackTypeFromString (string attackTypeRaw) {
		AttackType newAttackType = AttackType.None;

		string[] attackTypes = attackTypeRaw.Split(':');
		foreach (string singleAttackType in attackTypes) {
			AttackType thisAttackType = EnumHelper.ParseValue<AttackType>(singleAttackType);
			newAttackType |= thisAttackType;
		}

		return newAttackType;
	}
	/// <summary>
	/// An empty or null id returns a default definition without touching any table.
	/// </summary>
	static WeaponEffectDefinition GetWeaponDefinitionForId (string dataId, bool isSpellDmg, int level) {
		if (dataId == null || dataId == string.Empty) {
			return new WeaponEffectDefinition ();
		}

		weaponEffectData weaponEffectData = GlobalAppData.instance.weaponEffectsDictionary[dataId];

		// Area effects always include buildings; the air and ground flags can only add to that.
		UnitType aoeTargetTypes = UnitType.Building;
		if (weaponEffectData.bAOETargetAir) {
			aoeTargetTypes |= UnitType.Air;
		}
		if (weaponEffectData.bAOETargetGround) {
			aoeTargetTypes |= UnitType.Ground;
		}

		Dictionary<string, object> weaponDataDic = GetDataAsDictionaryForId(dataId, level);

		// Ids starting with "dd" are treated as damage and all others as heal; nothing here checks
		// which table the id actually came from.
		bool isDmgNotHeal = dataId.StartsWith("dd");
		
		// GetDataAsDictionaryForId adds only one of TotalDamage or TotalHeal, so EffectValue takes
		// whichever is present. Heal records have no TotalTowerDamage, so their building value is
		// 0.
		WeaponEffectDefinition newDef = new WeaponEffectDefinition {
			EffectValue = GetCastedValueFromDicForAnyValueGiven<int>(weaponDataDic, new List<string> { "TotalDamage", "TotalHeal" }),
			BaseBuildingEffectValue = (int)GetCastedValueFromDic<float>(weaponDataDic, "TotalTowerDamage"),
			AreaEffectRadius = GetCastedValueFromDicForAnyValueGiven<float>(weaponDataDic, new List<string> { "areaDamageRadius", "areaHealRadius" }),

			IsSpellEffect = isSpellDmg,
			StatMod = default(StatModDefinition),
			WeaponEffectType = isDmgNotHeal ? WeaponEffectType.Damage : WeaponEffectType.Heal,
			AreaOfEffectTargetTypes = aoeTargetTypes,
			OnlyUseStatModEffectDamage = false
		};

		string rawStatMod = GetCastedValueFromDic<string>(weaponDataDic, "statMod");
		if (rawStatMod != null && rawStatMod != string.Empty) {
			// The stat mod is scaled by this effect's value rather than the 1 used for unit-level
			// stat mods.
			newDef.StatMod = StatModData.GetStatModDefForId(rawStatMod, newDef.EffectValue, level);
		}

		return newDef;
	}
	/// <summary>
	/// Returns the value of the first listed key that exists, or default(T) if none of them do.
	/// </summary>
	static T GetCastedValueFromDicForAnyValueGiven<T> (Dictionary<string,object> dataDic, List<string> valueNames) {
		foreach (string valueName in valueNames) {
			if (dataDic.ContainsKey(valueName)) {
				return GetCastedValueFromDic<T>(dataDic, valueName);
			}
		}
		return default(T);
	}
	/// <summary>
	/// The cast unboxes the stored object, so its runtime type must be exactly T. This is why
	/// TotalTowerDamage is added as a float and read as a float before being cast to int.
	/// </summary>
	static T GetCastedValueFromDic<T> (Dictionary<string,object> dataDic, string valueName) {
		if (dataDic.ContainsKey(valueName)) {
			return (T) dataDic[valueName];
		} else {
			return default(T);
		}
	}
	/// <summary>
	/// The attacks table is checked before the heals table, so an id present in both is read as
	/// damage.
	/// </summary>
	static Dictionary<string, object> GetDataAsDictionaryForId (string dataId, int level) {
		if (GlobalAppData.instance.attacksDictionary.ContainsKey(dataId)) {
			damageData data = GlobalAppData.instance.attacksDictionary[dataId];

			Dictionary<string, object> dataAsDic = GameDataLoader.ObjectToDictionary(data);
			dataAsDic.Add("TotalDamage", data.TotalDamage(level));
			dataAsDic.Add("TotalTowerDamage", (float) data.TotalTowerDamage(level));

			return dataAsDic;

		} else if (GlobalAppData.instance.healsDictionary.ContainsKey(dataId)) {
			healData healData = GlobalAppData.instance.healsDictionary[dataId];

			Dictionary<string, object> dataAsDic = GameDataLoader.ObjectToDictionary(healData);
			dataAsDic.Add("TotalHeal", healData.TotalHeal(level));

			return dataAsDic;
		} else {
			throw new Exception("EntityConfig: Couldn't find defition for weaponEffectId: " + dataId);
		}
	}
	#endregion
}
