/// <summary>
/// Declares no members; it only tags item info types under one type.
/// </summary>
public interface IItemInfo
{
}
