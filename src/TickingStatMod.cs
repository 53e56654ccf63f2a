/*
 * Stat mod that ticks at its definition's interval and expires when the duration ends. It uses a
 * Stopwatch that only advances when UpdateStatMod is called, and a duration of zero or less runs
 * without end.
 */
using UnityEngine;
using Warzone.System;

public class TickingStatMod: StatModBase {
	
	private Stopwatch TickWatch;
	
	public TickingStatMod() : base ()
	{
	}
	
	public override void Setup (StatModDefinition definition, OriginDefinition origin){
		base.Setup (definition, origin);
		
		TickWatch = new Stopwatch();
		TickWatch.OnIntervalReached += HandleTimeToTick;
		TickWatch.OnTimeIsUp += HandleTimeIsUp;
		
		float runDuration = float.PositiveInfinity;
		if (Definition.Duration > 0)
			runDuration = Definition.Duration;
		
		TickWatch.StartWithIntervals(runDuration ,Definition.TickInterval);
	}
	
	/// <summary>
	/// Counts from now: after 3 seconds have passed, a run time of 5 sets the total duration to 8.
	/// </summary>
	public void MakeItRunForDuration(float runTime){
		float newDuration = TickWatch.TimePassedSinceStart + runTime;
		TickWatch.SetRunningDuration(newDuration);
	}
	
	private void HandleTimeToTick()
	{
		FireOnTick ();
	}
	
	private void HandleTimeIsUp()
	{
		FireOnExpired();
	}
	
	public override void UpdateStatMod (){
		TickWatch.UpdateTime();
	}
}
