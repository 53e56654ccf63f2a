/// <summary>
/// Current challenge event and instance ids with remaining lives and matches won.
/// </summary>
public class CurrentChallengeEvent
{
    public string challengeEventID { get; set; }
    public string challengeInstanceID { get; set; }
    public int remainingLives { get; set; }
    public int matchesWon { get; set; }
}
