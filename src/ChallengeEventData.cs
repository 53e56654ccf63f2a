/// <summary>
/// Describes a challenge event: its schedule as strings, entry cost, win and life limits,
/// matchmaking pool and rewards. rewardList splits rewards on colons, so "a:b:c" gives three
/// entries.
/// </summary>
public class ChallengeEventData : baseData {
	public string name { get; set; }
	public string previewDate { get; set; }
	public string startDate { get; set; }
	public string endDate { get; set; }
	public string specialRule { get; set; }
	public string gameModes { get; set; }
	public int entryCostHC { get; set; }
	public bool firstFree { get; set; }
	public int maxWins { get; set; }
	public int maxLives { get; set; }
	public string matchMakingPool { get; set; }
	public string rewards { get; set; }

	public string[] rewardList
	{
		get { return rewards.Split(':'); }
	}
}
