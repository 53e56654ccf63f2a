/*
 * Clan news entry for an item that clan members can send, tracking amounts, an expiry string and
 * the IDs of senders. GetExpireTime parses giftTimer into a DateTime. IsGiftable counts the local
 * player's ID in senders and compares that count with a donation limit for the player's current
 * arena.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ClanNewsGiftItem : ClanNewsObjectBase
{
	public string itemID{ get; set; }
	public int maxAmount{ get; set; }
	public int currentAmount{ get; set; }
	public string giftTimer{ get; set; }
	public System.Collections.Generic.List<string> senders{ get; set; }

	public DateTime GetExpireTime()
	{
		// DateTime.Parse throws if giftTimer is null or not a recognisable date.
		DateTime expires = DateTime.Parse(giftTimer);
		return expires;
	}

	public bool IsGiftable()
	{
		// With no senders list, the item is always giftable.
		if (this.senders != null)
		{
			GlobalAppData appData = GlobalAppData.instance;
			string myID = appData.playerProfile.userID;
			List<string> myList = this.senders.FindAll(x => x == myID);
			bool isRare = false;
			// This limit stays 0 if the unit or arena entry is missing, so the check below then
			// returns false. For example, a rare unit (rarity 1) in an arena with donateAmountRare
			// 1 is no longer giftable after one send by this player.
			int maxAmount = 0;
			unitData unitData = appData.unitsDictionary.GetValueOrNull(this.itemID);
			if (unitData != null)
			{
				isRare = unitData.rarity == 1;
				arenaData arenaData = appData.arenaDataDictionary.GetValueOrNull(appData.getArenaLevel());
				if (arenaData != null)
				{
					maxAmount = isRare ? arenaData.donateAmountRare : arenaData.donateAmountCommon;
				}
			}
			if (myList.Count >= maxAmount)
			{
				return false;
			}
		}
		
		return true;
	}
}
