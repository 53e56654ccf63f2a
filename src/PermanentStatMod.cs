/*
 * A stat mod whose UpdateStatMod does nothing, so it raises no tick or expiry event of its own.
 */
using TrueSync;

public class PermanentStatMod : StatModBase
{
	public PermanentStatMod () { }

	public override void UpdateStatMod () {
		
	}
}
