/*
 * Fills the four slot displays from the profile's loot box list. It first sets the shared static
 * LootBoxUnlockDisplay.OneLootBoxInProgress flag, so each slot can tell whether another box is
 * already unlocking.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GameSparks.Analytics;

public class LootboxInventoryHandler : MonoBehaviour {
	[SerializeField]
	LootBoxUnlockDisplay[] inventory;
	const int MAX_INVENTORY = 4;

	public void Initialise(){
		PopulateLuckyBoxInventory ();
	}

	void PopulateLuckyBoxInventory(){
		ProfileData profile = GlobalAppData.instance.playerProfile;
		// The flag is static, so it is cleared before each scan rather than keeping a value from
		// an earlier call.
		LootBoxUnlockDisplay.OneLootBoxInProgress = false;
		//如果没有宝箱（一个空的list不是null啊)，添加一个空的list列表
		if(profile.luckyBoxInventory == null){
			profile.luckyBoxInventory = new List<LuckyBoxUnlockInfo> ();
		}
		//遍历这四个宝箱，如果已经开始开锁，则设置为true
		for (int i = 0; i < MAX_INVENTORY; i++) {
			if (i >= profile.luckyBoxInventory.Count) {
				continue;
			}
			if (profile.luckyBoxInventory [i] != null ) {
				if (profile.luckyBoxInventory [i].bUnlockStarted) {
					LootBoxUnlockDisplay.OneLootBoxInProgress = true;
				}
			}
		}
        //遍历这四个宝箱，如果不具备开锁的状态则传递null（其他例如进行中、等待开启都作为Info进行传递）
        for (int i = 0; i < MAX_INVENTORY; i++)
        {
            // The inventory array needs at least MAX_INVENTORY entries.
            inventory[i].Initialise((i >= profile.luckyBoxInventory.Count) ? null : profile.luckyBoxInventory[i]);
        }
	}
}
