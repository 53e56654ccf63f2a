/// <summary>
/// Base fields that every clan news entry shares.
/// </summary>
public class ClanNewsObjectBase : NewsItem
{
	public string uniqueId{ get; set; }
	public string ownerID{ get; set; }
	public string ownerName{ get; set; }
	public string clanID{ get; set; }
	public bool active{ get; set; }
}
