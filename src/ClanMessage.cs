/// <summary>
/// Pairs a header string with a body string as public fields.
/// </summary>
public class ClanMessage {

	public string header;
	public string body;	
}
