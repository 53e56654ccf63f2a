/// <summary>
/// Declares no members; it only marks a popup type as closable.
/// </summary>
public interface IClosablePopup
{
}
