/*
 * Spawns units on behalf of an entity and reports entities the level creates for that entity.
 * Setup must come first: it stores the level delegate, the optional callback and the spawner, then
 * subscribes to the level's OnEntityCreated event, which Destroy removes. In multiplayer only the
 * local player's slot spawns, through the input handler. Offline, spawning goes to the level, or
 * to the integration test harness when there is no level.
 */
using UnityEngine;

public class UnitSpawner {
	public delegate int GetSpawnLevel();
	public delegate void OnCreatedByLevel (Entity createdEntity);

	GetSpawnLevel GetSpawnLevelDelegate;
	OnCreatedByLevel OnCreatedByLevelDelegate;
	Entity SpawningEntity;

	public void Setup(Entity spawningEntity, GetSpawnLevel getLevelDel, OnCreatedByLevel createdByLevelDel = null){
		GetSpawnLevelDelegate = getLevelDel;
		OnCreatedByLevelDelegate = createdByLevelDel;
		SpawningEntity = spawningEntity;
		Level.Instance.OnEntityCreated += HandleLevelCreatedEntity;
	}

	public void SpwanUnit(PlayerSlot slotToSpawnFor, string entityId, Vector3 spawnPos){
		int spawnLevel = GetSpawnLevelDelegate ();

		if (GameManager.IsMultiplayer){
			if (slotToSpawnFor == GameManager.Instance.PlayerFaction){
				Level.Instance.LocalPlayerInputHandler.SetupNewUnitForPlayer(entityId, spawnPos, spawnLevel, SpawningEntity);
			}
		} else {
			Vector3 realSpawnPos = spawnPos;
			if (Level.Instance == null){
				EntityIntegrationTest.Instance.SpawnUnit(entityId, slotToSpawnFor, realSpawnPos);
			} else {
				Level.Instance.AddEntitiesForPlayerAtPos(entityId, slotToSpawnFor, realSpawnPos, spawnLevel, false, SpawningEntity.photonView.viewID);
			}
		}
	}

	void HandleLevelCreatedEntity(Entity createdEntity, Entity masterEntity){
		// Ignores entities created for other spawners, and ignores all entities when no callback
		// was given.
		if (OnCreatedByLevelDelegate == null || SpawningEntity != masterEntity){
			return;
		}
		OnCreatedByLevelDelegate(createdEntity);
	}

	public void Destroy(){
		Level.Instance.OnEntityCreated -= HandleLevelCreatedEntity;
	}
}
