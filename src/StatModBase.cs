/*
 * Base for stat modifiers: it holds a StatModDefinition and its origin, and exposes the
 * definition's stat name, type and value. Subclasses implement UpdateStatMod and raise tick and
 * expiry events through the protected Fire methods. Setup must run before the definition-backed
 * properties are read.
 */
using System;

public abstract class StatModBase : IStatMod {
	#region methods

	protected StatModBase () {}

	#endregion

	#region interface

	public abstract void UpdateStatMod();

	#endregion

	#region generic methods

	public virtual void Setup (StatModDefinition definition, OriginDefinition origin) {
		Definition = definition;
		Origin = origin;
	}

	/// <summary>
	/// Equality is delegated to StatModDefinition.Equals, so a different instance can still match.
	/// </summary>
	public bool MatchesStatModDefinition (StatModDefinition definition) {
		return definition.Equals(Definition);
	}

	/// <summary>
	/// Unlike OnExpired, OnTick starts with no handler, so at least one subscriber must be attached
	/// before this is called.
	/// </summary>
	protected void FireOnTick () {
		OnTick (this);
	}

	protected void FireOnExpired () {
		OnExpired(this);
	}
	#endregion

	#region events

	/// <summary>
	/// The empty default handler lets FireOnExpired run even when no one has subscribed.
	/// </summary>
	public event Action<IStatMod> OnExpired = (IStatMod thisStatMod) => { return; };
	public event Action<IStatMod> OnTick;

	#endregion

	#region properties

	public StatModDefinition Definition { get; private set; }

	public string StatName { get { return Definition.StatName; } }
	public StatModType Type { get { return Definition.Type; } }
	public float Value { get { return Definition.Value; } }
	public OriginDefinition Origin { get; private set; }
	#endregion
}
