/*
 * Stat mod that expires once its definition's duration has passed, timed by a Stopwatch that only
 * advances when UpdateStatMod is called.
 */
using UnityEngine;
using Warzone.System;

/// <summary>
/// Represents a StatMod with a limited lifetime.
/// </summary>
public class TimedStatMod : StatModBase{
	
	Stopwatch LifeTimeWatch;
	private float TotalTime{ get{
			return Definition.Duration;
		}}
	
	public TimedStatMod() : base()
	{}
	
	public override void Setup (StatModDefinition definition, OriginDefinition origin){
		base.Setup (definition, origin);
		
		LifeTimeWatch = new Stopwatch();
		LifeTimeWatch.OnTimeIsUp += HandleLifeTimeExpired;
		// Setup must run before UpdateStatMod, which uses this watch.
		LifeTimeWatch.Start(Definition.Duration);
	}

	public override void UpdateStatMod (){
		LifeTimeWatch.UpdateTime();
	}
	
	private void HandleLifeTimeExpired()
	{
        FireOnExpired();
	}
}
