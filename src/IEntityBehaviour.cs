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
