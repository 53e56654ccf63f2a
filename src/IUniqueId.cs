/// <summary>
/// A data row keyed by its id.
/// </summary>
public interface IUniqueId
{
    string uniqueID { get; set; }
}
