/*
 * Holds a player's name, trophies and clan info for a match.
 */
using UnityEngine;

public class MatchPlayerInfo
{
	public string Name;
	public int Trophies = -1;
    public ClanInfo ClanInfo;

	public MatchPlayerInfo()
	{

	}
}
