/// <summary>
/// A stat mod on one named stat. Setup gives it a definition and an origin, UpdateStatMod advances
/// it, and events report its ticks and its expiry.
/// </summary>
public interface IStatMod
{
    event System.Action<IStatMod> OnExpired;
    event System.Action<IStatMod> OnTick;

    StatModDefinition Definition { get; }
    string StatName { get; }
    StatModType Type { get; }
    float Value { get; }
    OriginDefinition Origin { get; }

    void Setup(StatModDefinition definition, OriginDefinition origin);
    void UpdateStatMod();
    bool MatchesStatModDefinition(StatModDefinition definition);
}
