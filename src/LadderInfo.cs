/*
 * Holds a ladder's name, standings, prizes and end state.
 */
using System;
using System.Collections.Generic;

public class LadderInfo
{
	public string name;
	public List<LadderEntry> leaderboard;
	public List<LadderPrizeInfo> prizes;

	/// <summary>
	/// Defaults to DateTime.MinValue until assigned.
	/// </summary>
	public DateTime endTime = new DateTime();
	public bool bEnded = false;
}
