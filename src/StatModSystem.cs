using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of all StatMods an entity has and updates them in its Update().
/// Influence on entity properties is done by other classes who query this system.
/// </summary>
public class StatModSystem{
	
	/// <summary>
	/// Each event starts with an empty delegate, so raising it needs no null check even when nobody
	/// has subscribed.
	/// </summary>
	public event Action<IStatMod, OriginDefinition> OnStatModTicked = delegate {};
	public event Action<string> OnStatModExpired = delegate {};
	public event Action<string,float> OnStatModValueChanged = delegate {};

	private Dictionary<string, List<IStatMod>> StatModCollection;
	
	public StatModSystem(){
		StatModCollection = new Dictionary<string, List<IStatMod>>();
	}
	
	/// <summary>
	/// Calls Update on every StatMod.
	/// </summary>
	public void Update(){
		// Mods are copied into a separate list before they are updated. An update can expire a
		// mod, which removes it from the dictionary, and doing that inside the foreach would
		// throw.
		List<IStatMod> modsToUpdate = new List<IStatMod>();
		foreach (string key in StatModCollection.Keys){
			foreach (IStatMod statMod in StatModCollection[key]){
				modsToUpdate.Add(statMod);
			}
		}
		modsToUpdate.ForEach(x => x.UpdateStatMod() );
	}
	
	/// <summary>
	/// Hooked up to Stat Mods. Called when they tick.
	/// </summary>
	/// <param name="statModTicking">The StatMod which ticked.</param>
	private void FireOnTick(IStatMod statModTicking){
		OnStatModTicked(statModTicking, statModTicking.Origin);
	}
	
	/// <summary>
	/// Hooked up to Stat Mods. Called when they expire.
	/// </summary>
	/// <param name="statModExpiring">The StatMod expiring.</param>
	private void FireOnExpired(IStatMod statModExpiring){
		OnStatModExpired(statModExpiring.StatName);
	}

	/// <summary>
	/// Adds a StatMod to the system after decoding its Type property.
	/// </summary>
	/// <param name="definition">The StatMod definition.</param>
	/// <param name="origin">The origin of the StatMod.</param>
	public void AddStatMod(StatModDefinition definition, OriginDefinition origin){
		// Type None gives null, and the definition is then silently ignored.
		IStatMod newStatMod = CreateStatModByType(definition.Type);

		if (newStatMod == null){
			return;
		}
		
		newStatMod.Setup(definition, origin);

        // The expiry handler removes the mod from this system. RemoveStatMod unsubscribes it
        // again, so a mod cannot be removed twice through this path.
        newStatMod.OnExpired += RemoveStatMod;
        newStatMod.OnTick += FireOnTick;
		if (!StatModCollection.ContainsKey(newStatMod.StatName)){
			StatModCollection.Add(newStatMod.StatName, new List<IStatMod>());
		}
		// Additional mods go to the front of the list and multiplicative mods to the back.
		// GetStatValue walks the list in order, so every sum is built before any factor is
		// applied.
		switch (definition.InfluenceType){
			case StatModInfluenceType.Multiplicative:
				StatModCollection[newStatMod.StatName].Add(newStatMod);
				break;
			case StatModInfluenceType.Additional:
				StatModCollection[newStatMod.StatName].Insert(0,newStatMod);
                break;
			default:
				throw new System.Exception("Unhandled StatModInfluenceType: " + definition.InfluenceType);
		}

        // Listeners get the recalculated total for the stat, not the value of the single mod that
        // was added.
        OnStatModValueChanged(newStatMod.StatName, GetStatValue(newStatMod.StatName));
	}

	/// <summary>
	/// Override a statMod with certain properties of a new statMod def.
	/// </summary>
	public void OverrideStatMod(StatModDefinition statMod, OriginDefinition origin, StatModOverrideType overrideType){
		switch(overrideType){
			// Replace drops the front entry for the stat, which is the most recent Additional mod
			// if there is one. It then adds the new mod. Both steps raise OnStatModValueChanged.
			case StatModOverrideType.Replace:
				//First remove the first statMod of x type (this will trigger statMod recalculation)
				RemoveStatMod(statMod.StatName);
				//Now add new statMod (this will trigger statMod recalculation)
				AddStatMod(statMod, origin);
				break;
			// When mods for this stat already exist, only ticking ones get a new lifetime. Timed
			// and permanent mods are left as they are, and no new mod is added.
			case StatModOverrideType.ResetLifeTime:
                if (!HasStat(statMod.StatName)) {
                    AddStatMod(statMod, origin);
                } else { 
				    foreach(IStatMod statMods in StatModCollection[statMod.StatName]){
					    if(statMods is TickingStatMod){
						    TickingStatMod tickingStat = statMods as TickingStatMod;
						    tickingStat.MakeItRunForDuration(statMod.Duration);
					    }
				    }
                }
				break;
		}
	}

	private IStatMod CreateStatModByType(StatModType type){
		switch(type){
			case StatModType.Permanent:
				return new PermanentStatMod();
			case StatModType.Timed:
				return new TimedStatMod();
			case StatModType.Ticking:
				return new TickingStatMod();
            case StatModType.None:
                return null;
			default:
				throw new System.Exception("Unhandled StatModType: " + type);
		}
	}

	/// <summary>
	/// Removes a StatMod from the system, recalculates actual stats as well as firing the OnStatModExpired event.
	/// </summary>
	/// <param name="statModToRemove">Stat mod to remove.</param>
	public void RemoveStatMod(IStatMod statModToRemove){
		statModToRemove.OnExpired -= RemoveStatMod;
		// This throws KeyNotFoundException if the stat name has never been added.
		StatModCollection[statModToRemove.StatName].Remove(statModToRemove);

		FireOnExpired(statModToRemove);
        OnStatModValueChanged(statModToRemove.StatName, GetStatValue(statModToRemove.StatName));
	}

    public void RemoveStatMod(StatModDefinition statModDef)
    {
        IStatMod statModToRemove = null;

        if (!StatModCollection.ContainsKey(statModDef.StatName))
        {
            return;
        }

        // When several mods match, the last one found is removed.
        foreach (IStatMod statMod in StatModCollection[statModDef.StatName])
        {
            if (statMod.MatchesStatModDefinition(statModDef))
            {
                statModToRemove = statMod;
            }
        }

        if (statModToRemove != null)
        {
            RemoveStatMod(statModToRemove);
        }
    }
	
	/// <summary> Note: Removes the first statMod of this type. </summary>
	/// <param name="statName">Stat name.</param>
	private void RemoveStatMod(string statName){
		IStatMod statModToRemove = null;
		
		if (StatModCollection.ContainsKey(statName) && StatModCollection[statName].Count > 0){
			statModToRemove = StatModCollection[statName][0];
		}
		
		if (statModToRemove != null){
			RemoveStatMod(statModToRemove);
		}
	}
	
	/// <summary>
	/// Determines whether this entity has a particular stat.
	/// </summary>
	/// <returns><c>true</c> if this instance has stat the specified stat; otherwise, <c>false</c>.</returns>
	/// <param name="statName">Stat name.</param>
	public bool HasStat(string statName){
		return StatModCollection.ContainsKey(statName) && StatModCollection[statName].Count > 0;
	}
	
	/// <summary>
	/// Gets the calculated stat value from all modifiers.
	/// </summary>
	/// <returns>The stat value.</returns>
	/// <param name="stat">Stat.</param>
	public float GetStatValue(string stat){			
		// The total starts at 0. With the ordering above, for example additional mods of 3 and 2
		// and then a multiplier of 1.5 give (0+3+2)*1.5 = 7.5. If a stat has only multiplicative
		// mods, the result stays 0.
		float value = 0f;
		if (StatModCollection.ContainsKey(stat)){
			foreach (IStatMod statMod in StatModCollection[stat]){
				switch (statMod.Definition.InfluenceType){
				case StatModInfluenceType.Multiplicative:
					value *= statMod.Value;
					break;
				case StatModInfluenceType.Additional:
                    value += statMod.Value;
					break;
				default:
					throw new System.Exception("Unhandled StatModInfluenceType: " + statMod.Definition.InfluenceType);
				}
			}
		}
		return value;
	}	
}
