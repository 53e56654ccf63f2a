/// <summary>
/// Entity behaviour logic: Setup binds it to one entity, and TickBehaviour advances it.
/// </summary>
public interface IBehaviourTree
{
    void Setup(Entity entity);
    void TickBehaviour();
}
