/// <summary>
/// Declares no members; implementing it places no requirements on a class.
/// </summary>
public interface IDataCollectorHandler
{
}
