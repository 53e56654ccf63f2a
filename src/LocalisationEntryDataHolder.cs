/// <summary>
/// The data a LocalisationEntry is initialised from.
/// </summary>
public class LocalisationEntryDataHolder
{
}
