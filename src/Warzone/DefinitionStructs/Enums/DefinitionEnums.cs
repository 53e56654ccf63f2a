// Settings of the entity control behaviours.
namespace Warzone.DefinitionStructs.Enums
{
    public enum HangarState
    {
        Closed,
        Open,
        WaitingForDrones
    }

    /// <summary>
    /// The names are also GenericData keys.
    /// </summary>
    public enum StartingPositionType
    {
        LeftSiloSpawnPos,
        RightSiloSpawnPos,
        RelativePosition,
        RandomPosition,
        StrongestTargetsPos
    }

    public enum DamamgeDistributionType
    {
        OnlyFirst,
        SpreadByLifeTime
    }

    public enum EffectLength
    {
        OnlyOnce,
        LifeTimeLength
    }

    public enum SpawnTriggerType
    {
        OnSpawnInterval,
        OnAnimationEvent
    }
}
