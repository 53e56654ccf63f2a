/// <summary>
/// Declares no members, so implementing it adds no obligations beyond the type itself.
/// </summary>
public interface IBackendDataCollectorHandler
{
}
