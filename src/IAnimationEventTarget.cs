/// <summary>
/// Declares no members, so implementing it adds no methods.
/// </summary>
public interface IAnimationEventTarget
{
}
