using System;

/// <summary>
/// A match condition chosen in data and the two reference values handed to it.
/// </summary>
[Serializable]
public class MatchConditionDefinition
{
    public MatchConditionType ConditionType;
    public int ReferenceValue1;
    public int ReferenceValue2;
}
