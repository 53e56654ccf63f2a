using UnityEngine;

// The game's own interfaces, with the members called through them.

/// <summary>
/// A behaviour of an entity's model, view or controller, grouped by id in ModularBehaviour.
/// </summary>
public interface IEntityBehaviour<T>
{
    string BehaviourId { get; }
    void Initialize(EntityModel model, T behaviourHandler);
    void SetEnabled(bool enabled);
    void HandleUpdate();
}

public interface IBehaviourTree
{
    void Setup(Entity entity);
    void TickBehaviour();
}

/// <summary>
/// Applies a projectile's weapon effect to one entity or to the enemies around a location.
/// </summary>
public interface IDamageHandler
{
    void DamageEntity(WeaponEffectDefinition dmgDef, Entity entity, Vector3 hitEffectPosOverride);
    void DamageAllEnemyEntitiesAtLocation(WeaponEffectDefinition dmgDef, Vector3 location);
}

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

public interface IMatchCondition
{
    bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2);
}

/// <summary>
/// A data row keyed by its id.
/// </summary>
public interface IUniqueId
{
    string uniqueID { get; set; }
}

public interface ITitledMessage
{
    string GetTitle();
    string GetMessageContent();
    string GetTime();
}

public interface IClosablePopup
{
}

public interface IAnimationEventTarget
{
}

public interface IBackendDataCollectorHandler
{
}

public interface IDataCollectorHandler
{
}

public interface IDataCollection
{
}

public interface IItemInfo
{
}
