/*
 * Clan news entry for a friendly battle, holding the opponent name, room, selected map, integer
 * result array and battle status.
 */
using UnityEngine;

public class ClanNewsFriendlyBattleRequest : ClanNewsObjectBase
{
	public string otherPlayerName { get; set; }
	public string roomName { get; set; }
	public int[] result { get; set; }
	public string selectedMap { get; set; }

    public FriendBattleStatus friendlyBattleStatus { get; set; }

}
