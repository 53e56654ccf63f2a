/*
 * Drives a computer opponent. Setup picks the bot's mission data and caches the scene's spawn
 * spots, and UpdateAIBehaviour is then polled to spend hero and card energy. The base class's
 * event overrides react to enemy cards, to damage on the bot's own towers and to units entering
 * areas. Units are placed through GenerateRandomSpawnPos and findSpawnPos, which pick a ready
 * spawn spot by lane and role. Spells are scored by GetSpellWorthForGroup and cast by
 * placeSpellWithMinWorthiness. A tank combo spreads over two updates through nextUnitToSpawn and
 * currentAttackLane, and hero timing is shared through nextHeroUnitAt, which several handlers
 * lower; Setup must run before updates because spawnPosInfos is only filled there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EntireAI : PlayerAIBase {
	
	/// <summary>
	/// Spawn spots found under the object tagged AISpawnSpots, collected once in
	/// FindSpawnSpotsInScene; every spawn lookup filters this array.
	/// </summary>
	private SpawnPositionInfo[] spawnPosInfos;
	/// <summary>
	/// Energy the player must reach before UpdateAIBehaviour plays a main card; SetCardEnergyTarget
	/// keeps it at 10 or below.
	/// </summary>
	public int NextCardEnergyTarget = 9;
	/// <summary>
	/// Set when placeSpellWithMinWorthiness casts a spell and read through timeSinceSpellPlayed.
	/// </summary>
	protected float timeLastSpellPlayed;
	
	/// <summary>
	/// Second half of a pending tank combo, with currentAttackLane as its lane; setNextUnitToSpawn
	/// sets it and UpdateAIBehaviour clears it once a card of that status is found.
	/// </summary>
	private UnitStatus nextUnitToSpawn = UnitStatus.None;
	private Lane currentAttackLane = Lane.middle;
	/// <summary>
	/// Hero energy needed before the hero is played; spawnHeroUnitFast lowers it and each hero play
	/// resets it to 100.
	/// </summary>
	private int nextHeroUnitAt = 100;
	/// <summary>
	/// Seconds that must pass after a unit spawn before UpdateAIBehaviour plays more cards.
	/// </summary>
	private float minTimeBetweenUnitsSpawn = 0.9f;
	
	
	public EntireAI() : base() {
	}
	
	protected float timeSinceSpellPlayed() {
		return Time.timeSinceLevelLoad - timeLastSpellPlayed;
	}
	
	/// <summary>
	/// Takes the enemy base building with the least remaining health and maps its position to a
	/// lane; a building in neither the left nor the middle lane counts as right.
	/// </summary>
	protected Lane findLaneWithLowestEnemyTower() {
		BaseBuildingInformation BaseBuildingWithLowestHealth = EnemyBaseBuildings.GetElementWithLowestValue((baseBuilding) => baseBuilding.RemainingHealth);
		
		if(BaseBuildingWithLowestHealth.UnitInformation.IsAtPos(AreaPosition.LeftLane)) {
			return Lane.left;
		}else if(BaseBuildingWithLowestHealth.UnitInformation.IsAtPos(AreaPosition.MiddleLane)) {
			return Lane.middle;
		}else{
			return Lane.right;
		}
	}
	
	/// <summary>
	/// Mission data comes from the matched NPC first, then from a campaign mission id, and
	/// otherwise from a random mission for the arena level; spawn spots are cached after the data
	/// is applied.
	/// </summary>
	public override void Setup (Player controlledPlayer) {
		base.Setup(controlledPlayer);
		
		multiplayerBotData startMissionData = null;
		
		if(GameManager.Instance.MatchedNPC != null)
		{
			startMissionData = GetMissionForMatchedNPC();
		}
		else if(GameManager.Instance.CurrentMatchConfig.MissionId != string.Empty)
		{
			startMissionData = GetMissionForMatchedCampaignMatch();
		}
		else
		{
			startMissionData = RandomlyFindMissionForArenaLevel();
		}
		SetupWithData(startMissionData);
		
		FindSpawnSpotsInScene();
	}	
	private multiplayerBotData GetMissionForMatchedNPC ()
	{
		Debug.Log("GameManager.Instance.MatchedNPC.NPCId: " + GameManager.Instance.MatchedNPC.NPCId);
		return GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.MatchedNPC.NPCId];
	}
	
	private multiplayerBotData GetMissionForMatchedCampaignMatch()
	{
		return GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.CurrentMatchConfig.MissionId];
	}
	
	private multiplayerBotData RandomlyFindMissionForArenaLevel ()
	{
		List<missionData> possibleMissionsForArena = null;
		
		possibleMissionsForArena = GlobalAppData.instance.missionData.FindAll(x => x.arena == ArenaLevel);

		// Random.Range with ints excludes the upper bound, so the index can land on any entry of
		// the filtered list.
		int index = UnityEngine.Random.Range(0,possibleMissionsForArena.Count);
		
		return possibleMissionsForArena[index];
	}
	
	/// <summary>
	/// GetComponentsInChildren includes the tagged object itself as well as its active children.
	/// </summary>
	private void FindSpawnSpotsInScene ()
	{
		GameObject spawnGo = GameObject.FindGameObjectWithTag("AISpawnSpots");
		spawnPosInfos = spawnGo.GetComponentsInChildren<SpawnPositionInfo>();
	}
	
	
	/// <summary>
	/// The hero check runs before the spawn throttle so that the throttle never delays it; card
	/// play after that waits until minTimeBetweenUnitsSpawn has passed since the last spawn.
	/// </summary>
	public override void UpdateAIBehaviour () {
		if(ControlledPlayer == null || !Enabled) {
			return;
		}
		
		if(ControlledPlayer.HeroEnergy >= nextHeroUnitAt && !ControlledPlayer.HasHeroUnitOnField) {
			playHeroUnit();
		}	
		
		if(timeSinceLastUnitSpawned() < minTimeBetweenUnitsSpawn) {
			return;
		}
		
		// Finishes a combo that PlayTankCombo began on an earlier update, in the lane saved with
		// it; it stays queued until a card of that status is in the hand.
		if(nextUnitToSpawn != UnitStatus.None) {
			bool hasNextUnit = TryToPlayUnitInType(currentAttackLane, nextUnitToSpawn, true);
			if(hasNextUnit) {
				nextUnitToSpawn = UnitStatus.None;
			}
		}
		
		// Because of the &&, the lethal-spell check, which may itself cast a spell, only runs once
		// energy reaches the target.
		if(ControlledPlayer.CurrentEnergyPoints >= NextCardEnergyTarget && !useSpellIfItCanDestroyBaseBuilding()) {
			
			Lane lane = Lane.middle;
			// In Domination without the middle tower the middle lane is kept; otherwise the lane
			// of the weakest enemy tower is attacked.
			if(GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Domination && !HasDominationMiddleTower) {
				lane = Lane.middle;
			}else{
				lane = findLaneWithLowestEnemyTower();
			}
			Debug.Log("Couldnt Kill Base With Spell");
			// If no tank combo can start, a random affordable card is played instead.
			if(!PlayTankCombo(lane)) {
				Debug.Log("Couldnt Play Tank Combo");
				TryToPlayRandomCard();
				
			}
		}
	}
	
	private void playHeroUnit() {

		// The hero's AIInfo string is parsed into a UnitStatus, which decides how and where the
		// hero is placed.
		unitData heroUnitUniqueIDr = GlobalAppData.instance.unitsDictionary[ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage];
		UnitStatus HeroStatus = (UnitStatus)Enum.Parse(typeof(UnitStatus),heroUnitUniqueIDr.AIInfo);
		
		
		// hero places attack spell on the most valuable spot
		if(HeroStatus == UnitStatus.AttackSpell) {
			SpellStrike model = null;
			List<UnitInformation> list = new List<UnitInformation>();
			list.Add(new UnitInformation(heroUnitUniqueIDr.uniqueID,ControlledPlayer.PlayerLevel));
			// The hero is the only candidate spell; when no cluster scores above zero,
			// unitInformation stays null and the fixed position below is used.
			model = FindSpellWithHighestValue(list);
			
			Vector2 spelLocation = model.position;
			if(model.unitInformation == null) {
				spelLocation = new Vector2(0f,-10f);
			}
			Level.Instance.AddEntitiesForPlayerAtPos(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage,ControlledPlayerSlot,spelLocation,ControlledPlayer.PlayerLevel);
			// GenerateRandomSpawnPos below has no branch for AttackSpell and returns null, so for
			// this status the method ends at the null check and this reset is the one that
			// applies.
			nextHeroUnitAt = 100;
		}
		
		// Other heroes go to a spot in the lane of the weakest enemy tower, with the spot's role
		// chosen by the hero's status.
		SpawnPositionInfo lastSpawnInfo = GenerateRandomSpawnPos(this.findLaneWithLowestEnemyTower(), HeroStatus);
		
		if(lastSpawnInfo == null) {
			Debug.LogError("No spawn pos found!");
			return;
		}
		
		// Spawning heroes record the entity on the spot they used, as spawnCardAtRandomSpotInLane
		// does for buildings.
		if(HeroStatus ==UnitStatus.Spawning) {
			lastSpawnInfo.lastSpawnedBuildingEntity = Level.Instance.AddEntitiesForPlayerAtPos(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage,ControlledPlayerSlot,lastSpawnInfo.transform.position,ControlledPlayer.PlayerLevel);
		}else{
			Level.Instance.AddEntitiesForPlayerAtPos(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage,ControlledPlayerSlot,lastSpawnInfo.transform.position,ControlledPlayer.PlayerLevel);
		}
		nextHeroUnitAt = 100;
	}
	
	/// <summary>
	/// Lowers the threshold so the hero comes sooner. At 40 hero energy it becomes 34 and the next
	/// update plays the hero; at 60 it becomes 67; from 90 up it is left unchanged.
	/// </summary>
	private void spawnHeroUnitFast() {
		Debug.Log("Spawn Hero Unit Earlier");
		if(ControlledPlayer.HeroEnergy < 50) {
			nextHeroUnitAt = 34;
		}else if(ControlledPlayer.HeroEnergy < 90) {
			nextHeroUnitAt = 67;
		}
	}
	
	/// <summary>
	/// Reacts only to enemy cards that are not spells. It first tries an attack spell anywhere
	/// worth more than 1 for hero "cd_0_005", or more than 1.15 for other heroes, and only then
	/// answers with units.
	/// </summary>
	protected override void HandlePlayerUsedCard (Player player, UnitInformation unitInfo) {
		if(player == EnemyPlayer)
		{
			if(unitInfo.UnitStatus == UnitStatus.Spell || unitInfo.UnitStatus == UnitStatus.AttackSpell || unitInfo.UnitStatus == UnitStatus.SlowSpell) 
			{
				// dont block with attacking spells
				return;
			}
			if(!placeSpellWithMinWorthiness(((ControlledPlayer.HeroId == "cd_0_005")? 1f : 1.15f), null)) {
				
				// Only attacking, tank and normal cards costing strictly less than current energy
				// count; with none, nothing is played.
				List<UnitInformation> cardsInHand = CardsInHand.FindAll(x => x.CostPerSingleUnit < ControlledPlayer.CurrentEnergyPoints && (x.UnitStatus == UnitStatus.Attacking || x.UnitStatus == UnitStatus.Tank || x.UnitStatus == UnitStatus.Normal));
				
				if(cardsInHand.Count == 0) {
					return;
				}
				
				// Units are only sent when the enemy has more than one unit in play or the played
				// card deals area damage.
				if(EnemyUnitsInPlay > 1 || unitInfo.AreaDamageRadius > 0) {
					
					// In Siege a normal unit with range of at least 8 is tried in the middle lane
					// first; otherwise the tank combo goes to the lane the enemy unit is in.
					if(GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Siege && PlayUnitWithMinRange(Lane.middle, 8f)) {
						Debug.Log("Played Long Ranged Unit in Middle Lane, because it siege mode");
					}else{
						this.PlayTankCombo(getLaneForUnit(unitInfo));
					}
				}
			}
		}
	}	
	
	protected override void HandleOwnBaseBuildingDamaged (BaseBuildingInformation baseBuildingInfo) {
		// First tries a spell against the units attacking this building, accepting any worth above
		// 0.8.
		if(!placeSpellWithMinWorthiness(0.8f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding)) {
		
			// Hero "cd_0_002" never triggers this. && binds tighter than ||, so the hero is
			// hurried when there is more than one attacker and the nearest one's health exceeds
			// five times the building's damage (damage 10, 2 attackers, nearest at 60 gives 60 >
			// 50), or when there are more than four attackers and that health exceeds the damage
			// itself.
			if(ControlledPlayer.HeroId != "cd_0_002" && (baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count > 1 && baseBuildingInfo.NearestEnemyUnit.RemainingHealth > (baseBuildingInfo.UnitInformation.Damage*5)
			 || baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count > 4 && baseBuildingInfo.NearestEnemyUnit.RemainingHealth > baseBuildingInfo.UnitInformation.Damage)){
				Debug.Log("baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count: " + baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding.Count
				+ "  baseBuildingInfo.NearestEnemyUnit.RemainingHealth: " + baseBuildingInfo.NearestEnemyUnit.RemainingHealth + "  baseBuildingInfo.UnitInformation.Damage * 3: " + (baseBuildingInfo.UnitInformation.Damage*3 ));
				
				spawnHeroUnitFast();
			}
		
		}
	}

	/// <summary>
	/// No defence is placed when the nearest enemy outranges the building; otherwise a defence goes
	/// into the building's lane.
	/// </summary>
	protected override void HandleOwnBaseBuildingIsAggroedByUnit (BaseBuildingInformation baseBuildingInfo) {
		
		if(baseBuildingInfo.NearestEnemyUnit.Range > baseBuildingInfo.UnitInformation.Range) {
			return;
		}
		
		if(baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.LeftLane)) {
			SpawnDefence(Lane.left);
		}else if(baseBuildingInfo.UnitInformation.IsAtPos(AreaPosition.MiddleLane)) {
			SpawnDefence(Lane.middle);
		}else{
			SpawnDefence(Lane.right);
		}
	}
	
	/// <summary>
	/// The int threshold is widened to float, and the group is used as the set of attackers to
	/// score against.
	/// </summary>
	private void PlaceSpellWithMinWorthinessOnGroup(int minWorthiness, UnitGroupInformation unitGroup)
	{
		placeSpellWithMinWorthiness(minWorthiness, unitGroup);
	}
	
	private void TryToPlayRandomCard ()
	{
		// Hero "cd_0_005" chains spells: within 3 seconds of its last spell it tries another worth
		// more than 1 and stops here if one is cast. The spell attempt only runs when the first
		// two conditions hold.
		if(ControlledPlayer.HeroId == "cd_0_005" && timeSinceSpellPlayed() < 3f && placeSpellWithMinWorthiness(1f,null)) {
			return;
			
		}
	
		// Candidates cost strictly less than current energy and exclude spells, attack spells and
		// defences.
		List<UnitInformation> fullCardList = this.CardsInHand.FindAll(x => {
			return (x.TotalCost < ControlledPlayer.CurrentEnergyPoints) && (x.UnitStatus != UnitStatus.Spell && x.UnitStatus != UnitStatus.AttackSpell && x.UnitStatus != UnitStatus.Defence);
		});
		
		if(fullCardList.Count > 0) {
			int rndUnitIndex= UnityEngine.Random.Range(0,fullCardList.Count);
			UnitInformation info = fullCardList[rndUnitIndex];
			
			Lane lane = Lane.middle;
			if(GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Domination && !HasDominationMiddleTower) {
				lane = Lane.middle;
			}else{
				lane = findLaneWithLowestEnemyTower();
			}
			spawnCardAtRandomSpotInLane(lane, info);
			// After a play the energy target is re-rolled; with no candidate it is raised by one,
			// up to 10, so the bot saves for a costlier card.
			SetRandomEnergy ();
		}else{
			SetCardEnergyTarget(NextCardEnergyTarget+1);
		}
		
		// Separately from card play, if the most targeted building is below half its max health
		// and has more than two attackers, the hero is hurried, except for hero "cd_0_002".
		BaseBuildingInformation MostTargetedBase = MostTargetedBaseBuilding;
		if(MostTargetedBase != null && MostTargetedBase.RemainingHealth < MostTargetedBase.UnitInformation.MaxHealth/2) {
			Debug.Log("Oh no my tower is pretty low on health!");
			Debug.Log(MostTargetedBase.EnemyUnitsTargettingThisBaseBuilding.Count + " units are attacking me!");
			
			if(MostTargetedBase.EnemyUnitsTargettingThisBaseBuilding.Count > 2 && ControlledPlayer.HeroId != "cd_0_002") {
				spawnHeroUnitFast();
			}
		}
	}
	
	/// <summary>
	/// Logs and plays nothing when no spot is found. Only buildings store the spawned entity on the
	/// spot.
	/// </summary>
	private void spawnCardAtRandomSpotInLane (Lane lane, UnitInformation unit)
	{
		SpawnPositionInfo spawnInfo = GenerateRandomSpawnPos(lane, unit.UnitStatus);
		
		if(spawnInfo == null)
		{
			Debug.LogError("No Available SpawnSpot for " + unit.UniqueID);
			return;
		}
		
		if(unit.UnitType == UnitType.Building) {
			spawnInfo.lastSpawnedBuildingEntity = PlayCard(unit, spawnInfo.transform.position);
		}else {
			PlayCard(unit, spawnInfo.transform.position);
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so at 4 current and 10 max energy the
	/// target is 4 to 9. Hero "cd_0_003" always gets a target of 1.
	/// </summary>
	private void SetRandomEnergy () {
		
		int value = 1;
		if(ControlledPlayer.HeroId != "cd_0_003") {
			value = UnityEngine.Random.Range((int)(ControlledPlayer.CurrentEnergyPoints), (int) ControlledPlayer.MaxEnergyPoints);
		}
		SetCardEnergyTarget(value);
	}
	
	private void SetCardEnergyTarget (int newValue) {
		NextCardEnergyTarget = Mathf.Min(10, newValue);
	}
	
	/// <summary>
	/// Maps a status to a spawn-spot role, always in the start drop zone; Attacking and Tank share
	/// attack spots. Any other status, such as the spell ones, returns null.
	/// </summary>
	private SpawnPositionInfo GenerateRandomSpawnPos (Lane lane, UnitStatus info) {		
		SpawnPositionInfo possibleSpawnPosition = null;
		
		if(info == UnitStatus.Attacking || info == UnitStatus.Tank) {
			possibleSpawnPosition = findSpawnPos(lane,UnitSpawnType.attack,Dropzone.start,0);
		}
		
		if(info == UnitStatus.Defence) {
			possibleSpawnPosition = findSpawnPos(lane,UnitSpawnType.defence,Dropzone.start,0);
		}
		if(info == UnitStatus.Spawning) {
			possibleSpawnPosition = findSpawnPos(lane,UnitSpawnType.spawn,Dropzone.start,0);
		}
		if(info == UnitStatus.Normal) {
			possibleSpawnPosition = findSpawnPos(lane,UnitSpawnType.normal,Dropzone.start,0);
		}
		return possibleSpawnPosition;
	}
	
	/// <summary>
	/// Picks a random ready spot matching lane, role and drop zone. With none, it retries in the
	/// next lane (left to middle to right to left), counting each retry, and past five retries it
	/// returns null. Starting from the middle lane, an attack spot is sought in middle, right,
	/// left, middle, right and left before giving up.
	/// </summary>
	private SpawnPositionInfo findSpawnPos(Lane lane,UnitSpawnType type, Dropzone dropzone, int rekursionsCount) {
		if(rekursionsCount > 5) {
			return null;
		}
		
		SpawnPositionInfo possibleSpawnPosition = null;
		
		List<SpawnPositionInfo> possibleSpawnPositions = new List<SpawnPositionInfo>();
		
		foreach(SpawnPositionInfo spawnInfo in spawnPosInfos)
		{
			if(spawnInfo.readyToSpawn && spawnInfo.lane == lane && spawnInfo.type == type && spawnInfo.dropzone == dropzone)
			{
				possibleSpawnPositions.Add(spawnInfo);
			}
		}	
		
		if(possibleSpawnPositions.Count > 0)
		{
			possibleSpawnPosition = possibleSpawnPositions[UnityEngine.Random.Range(0,possibleSpawnPositions.Count)];
			
		}else{
			
			if(rekursionsCount == 4 && type == UnitSpawnType.spawn) {
				foreach(SpawnPositionInfo spawnInfo in spawnPosInfos)
				{
					if(spawnInfo.readyToSpawn && (type == UnitSpawnType.defence || type == UnitSpawnType.normal)
					   	&& spawnInfo.dropzone == dropzone)
					{
						possibleSpawnPositions.Add(spawnInfo);
					}
				}	
				return possibleSpawnPositions[UnityEngine.Random.Range(0,possibleSpawnPositions.Count)];
			}else if(rekursionsCount == 3 && type == UnitSpawnType.spawn) {
				// The assignment inside the argument passes the count plus one.
				return findSpawnPos(lane,UnitSpawnType.defence,dropzone, rekursionsCount = rekursionsCount+1);
			}else if(lane == Lane.left) {
				return findSpawnPos(Lane.middle,type,dropzone,rekursionsCount = rekursionsCount+1);
			}else if(lane == Lane.middle) {
				return findSpawnPos(Lane.right,type,dropzone,rekursionsCount = rekursionsCount+1);
			}else if(lane == Lane.right) {
				return findSpawnPos(Lane.left,type,dropzone,rekursionsCount = rekursionsCount+1);	
			}
			Debug.Log("Didnt find possibileSpawnPositions in lane: " + lane + " looking in another lane");
		}
		
		return possibleSpawnPosition;
	}
	
	/// <summary>
	/// Uses the first defence card from GetPlayableCardUnitInfosOfType, not the cheapest.
	/// </summary>
	private void SpawnDefence (Lane lane){
		List<UnitInformation> possibleDefences = GetPlayableCardUnitInfosOfType(UnitStatus.Defence);
		if(possibleDefences.Count == 0){
			return;
		}
		UnitInformation possibleDefence = possibleDefences[0];
		
		// GenerateRandomSpawnPos can return null, and in that case no defence is placed.
		SpawnPositionInfo spawnInfo = GenerateRandomSpawnPos(lane,possibleDefence.UnitStatus);
		if(spawnInfo == null){
			return;
		}
		PlayCard(possibleDefence,spawnInfo.transform.position);
	}
	
	/// <summary>
	/// Places a defence on a platform-defence spot in the lane; with no defence card it falls back
	/// to any attack spell worth more than 1 across the whole field.
	/// </summary>
	private void DefendPlattform (Lane lane){
		
		List<UnitInformation> possibleDefences = GetPlayableCardUnitInfosOfType(UnitStatus.Defence);
		if(possibleDefences.Count > 0){
			UnitInformation possibleDefence = possibleDefences[0];
			SpawnPositionInfo spawnInfo = findPlattformDefenceSpot(lane);
			if(spawnInfo != null){
				PlayCard(possibleDefence,spawnInfo.transform.position);
			}
		}else {
			placeSpellWithMinWorthiness(1f);
		}
	}
	
	private SpawnPositionInfo findPlattformDefenceSpot (Lane lane) {
		return findSpawnPos(lane,UnitSpawnType.plattformDefence,Dropzone.start,0);
	}
	
	/// <summary>
	/// Casts the best attack spell only if its worth is strictly above minWorthiness, and records
	/// the time for timeSinceSpellPlayed. Without a group it searches clusters of all non-base
	/// enemy entities; with one it scores only that group. If nothing scores above 0, worthiness
	/// stays 0 and no spell is cast for any threshold of 0 or more.
	/// </summary>
	private bool placeSpellWithMinWorthiness(float minWorthiness, UnitGroupInformation entitiesAttacking = null) {
		
		bool hasSpellWithMinWorthiness = false;
		
		SpellStrike model = null;
		
		List<UnitInformation> spells = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
		
		if(entitiesAttacking == null) {
			// siege spell
			model = FindSpellWithHighestValue(spells, null);
		}else{
			model = FindSpellWithHighestValueForGroup(spells, entitiesAttacking);
		}
		
		if(model.worthiness > minWorthiness){
			hasSpellWithMinWorthiness = true;
			timeLastSpellPlayed = Time.timeSinceLevelLoad;
			this.PlayCard(model.unitInformation,model.position);
		}
		return hasSpellWithMinWorthiness;
	}
	
	private SpellStrike FindSpellWithHighestValueForGroup (List<UnitInformation> spells, UnitGroupInformation unitGroup) {
		return FindSpellWithHighestValue(spells, unitGroup);
	}
	

	/// <summary>
	/// Returns the best spell with its position and worth; a worth of 0 with no unitInformation
	/// means nothing scored above zero. Clusters are built once, using the largest area radius
	/// among the spells, and then each spell is scored on each cluster.
	/// </summary>
	private SpellStrike FindSpellWithHighestValue (List<UnitInformation> spells, UnitGroupInformation unitGroup = null)
	{
		SpellStrike spell = new SpellStrike();
		spell.worthiness = 0;
		
		List<Cluster> clusters = new List<Cluster>();
		
		// calcluate Cluster for enemy Entities
		if(unitGroup == null) {
			
			if(spells.Count == 0) {
				return spell;
			}
			
			
			List<Entity> enemyEntities = new List<Entity>();
			// Base buildings are left out, so the clusters are made of units only.
			EnemyPlayer.OwnedEntities.ForEach(x => {if(!EnemyPlayer.BaseEntitites.Contains(x)){ enemyEntities.Add(x);} });
			
			UnitInformation unitWithHighestRadious = spells.GetElementWithHighestValue(x => x.AreaDamageRadius);
			
			if(unitWithHighestRadious == null) {
				Debug.Log("oh man");
			}
			
			float radious = unitWithHighestRadious.AreaDamageRadius;
			
			clusters = ClusterSystem.CalculateClustersForEntities(enemyEntities, radious);
			
		}
		
		
		foreach(UnitInformation spellInfo in spells)
		{
			// find cluster with most value
			if(unitGroup == null) {
				foreach(Cluster cluster in clusters) {
					UnitGroupInformation group = GetUnitGroupFromCluster(cluster);
					float worthiness = GetSpellWorthForGroup(spellInfo, group);
					
					// Strict > keeps the first spell and cluster on ties.
					if(worthiness > spell.worthiness)
					{
						spell.position = cluster.Centre;
						spell.unitInformation = spellInfo;
						spell.worthiness = worthiness;
					}
				}
			}else{
				// calculate center of group and worthiness
				float worthiness = GetSpellWorthForGroup(spellInfo, unitGroup);
					
				if(worthiness > spell.worthiness)
				{
					// The group's centre is computed from its entities each time a better spell is
					// found.
					spell.position = ClusterSystem.CalculateCenterOfEnties(unitGroup.EntitiesRepresenting);
					spell.unitInformation = spellInfo;
					spell.worthiness = worthiness;
				}
				
			}
		}
		return spell;
	}
	
	/// <summary>
	/// Worth is the sum over the group's units of min(spell damage / unit max health, 1) × unit
	/// cost, divided by the spell's cost. A spell with 300 damage and cost 4, against a 300-HP unit
	/// of cost 3 and a 150-HP unit of cost 2, gives (1×3 + 1×2) / 4 = 1.25.
	/// </summary>
	protected float GetSpellWorthForGroup (UnitInformation spell, UnitGroupInformation unitGroupInfo) {
		float worthiness = 0;
		
		// For spell "ud_3_05" on groups larger than three, the group's own list is sorted in place
		// by remaining health and only its first three entries are scored.
		if(spell.UniqueID == "ud_3_05" && unitGroupInfo.Count > 3) {
			
			unitGroupInfo.UnitInformations.Sort(delegate(UnitInformation x, UnitInformation y) { 
				float test = y.RemainingHealth - x.RemainingHealth;
				if(test < 0) {
					return 0;
				}
				if(test > 0) {
					return 1;
				}
				return 0;
			});
			
			for(int i = 0; i < 3; i++) {
				worthiness += (Mathf.Clamp(spell.Damage/unitGroupInfo.UnitInformations[i].MaxHealth, 0.0f, 1.0f) * unitGroupInfo.UnitInformations[i].CostPerSingleUnit) / spell.CostPerSingleUnit;
			}
			
		}else{
		
			foreach(UnitInformation info in unitGroupInfo.UnitInformations)
			{
				if(info.UnitType == UnitType.Air && spell.UniqueID == "ud_3_02") {
					// koboldfire doesnt hurt air units, dont waste it for 2 units
				}else{
					worthiness += (Mathf.Clamp(spell.Damage/info.MaxHealth, 0.0f, 1.0f) * info.CostPerSingleUnit) / spell.CostPerSingleUnit;
				}
			}
		}
		return worthiness;
	}

	private UnitGroupInformation GetUnitGroupFromCluster (Cluster cluster) {
		return new UnitGroupInformation(cluster.EntitiesInCluster);
	}

	protected override void HandleOwnBaseBuildingStartsShooting (BaseBuildingInformation baseBuildingInfo) {
	}


	/// <summary>
	/// Only in Conquest: an enemy unit entering the Center area triggers platform defence in that
	/// unit's lane.
	/// </summary>
	protected override void HandleUnitEnteredAreaAtPos (UnitInformation newUnitInfo, AreaPosition pos) {
		
		if(GameManager.Instance.CurrentMatchConfig.GameMode == GameMode.Conquest 
			&& newUnitInfo.EntityRepresenting.Model.PlayerSlotBelongingTo == EnemyPlayer.Slot 
			&& pos == AreaPosition.Center)
		{
			if(newUnitInfo.IsAtPos(AreaPosition.LeftLane)) {
			   DefendPlattform(Lane.left);
			}else if(newUnitInfo.IsAtPos(AreaPosition.MiddleLane)) {
				DefendPlattform(Lane.middle);
			}else{
				DefendPlattform(Lane.right);
			}
		}
	}
	
	/// <summary>
	/// Null or empty input gives null; ties keep the earliest unit.
	/// </summary>
	private UnitInformation findUnitWithHeighestRange (List<UnitInformation> units) {
		if (units == null) {
			return null;
		}
		if (units.Count == 0) {
			return null;
		}
		
		if (units.Count == 1) {
			return units[0];
		}
		
		UnitInformation unit = units[0];		
		for (int i = 1; i < units.Count; i++) {
			if(units[i].Range > unit.Range) {
				unit = units[i];
			}
		}
		return unit;
	}
	
	/// <summary>
	/// Units in neither the left nor the right lane count as middle.
	/// </summary>
	private Lane getLaneForUnit(UnitInformation unitInfo) {
		if(unitInfo.IsAtPos(AreaPosition.LeftLane)) {
			return Lane.left;
		}else if(unitInfo.IsAtPos(AreaPosition.RightLane)) {
			return Lane.right;
		}
		return Lane.middle;
	}

	/// <summary>
	/// Looks only at normal cards costing strictly less than current energy, takes the
	/// longest-ranged one and plays it only if its range is at least minRange and a spot exists.
	/// </summary>
	private bool PlayUnitWithMinRange (Lane lane, float minRange) {
		bool hasPlayedUnit = false;
		
		List<UnitInformation> normalunits = this.CardsInHand.FindAll(x => x.TotalCost < ControlledPlayer.CurrentEnergyPoints && x.UnitStatus == UnitStatus.Normal);
		
		UnitInformation unit = findUnitWithHeighestRange(normalunits);
		
		if(unit != null && unit.Range >= minRange) {
			
			SpawnPositionInfo spawnInfo = GenerateRandomSpawnPos(lane, UnitStatus.Normal);
			if(spawnInfo == null) {
				return false;
			}
			this.PlayCard(unit,spawnInfo.transform.position);
			
			hasPlayedUnit = true;
			Debug.Log("played unit with " + minRange + " range in lane " + lane);
		}
		return hasPlayedUnit;
	}
	
	/// <summary>
	/// With a tank in hand it plays the cheapest tank now and queues the cheapest normal unit for a
	/// later update. Otherwise it checks the NextCard preview: if a preview tank plus the cheapest
	/// normal costs less than current energy, it queues the normal and attempts the tank. If the
	/// sum is only below energy plus one (energy 7, normal 3, tank 4 gives 7 &lt; 8), it plays the
	/// normal now and queues the tank for when it reaches the hand.
	/// </summary>
	private bool PlayTankCombo (Lane lane) { 
		
		bool hasPlayedTankCombo = false;
		Debug.Log("Try to PlayTankCombo: " + lane);
		List<UnitInformation> tankUnits = GetPlayableCardUnitInfosOfType(UnitStatus.Tank);
			
		if(tankUnits.Count == 0) {
			if(NextCard.UnitStatus == UnitStatus.Tank && NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints) {
				if (GetCheapestUnitOfType(UnitStatus.Normal) != null) {
					if (GetCheapestUnitOfType(UnitStatus.Normal).TotalCost + NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints) {
						Debug.Log("Playing normal Unit Tank Combi, with tank being still in preview");
						setNextUnitToSpawn(UnitStatus.Normal, lane);
						TryToPlayUnitInType(lane, UnitStatus.Tank, true);
						hasPlayedTankCombo = true;
						
					}else if(GetCheapestUnitOfType(UnitStatus.Normal).TotalCost + NextCard.TotalCost < (int)ControlledPlayer.CurrentEnergyPoints + 1) {
						Debug.Log("Playing normal Unit Tank Combi, with tank being still in preview and having 1 energy missing");
						TryToPlayUnitInType(lane, UnitStatus.Normal, true);
						setNextUnitToSpawn(UnitStatus.Tank, lane);
						hasPlayedTankCombo = true;
					}
				}
			}else{
				Debug.Log("No Tank In Sight");
			}
		}else {
			Debug.Log("Playing Tank Combo");
			TryToPlayUnitInType(lane, UnitStatus.Tank, true);
			setNextUnitToSpawn(UnitStatus.Normal, lane);
			hasPlayedTankCombo = true;
		}
		return hasPlayedTankCombo;
	}
	
	/// <summary>
	/// Returns whether the hand held a playable card of that type; with several, cheapestFirst
	/// picks the cheapest and otherwise the most expensive is used.
	/// </summary>
	private bool TryToPlayUnitInType (Lane lane, UnitStatus unitType, bool cheapestFirst) {
		bool spawned = false;
		
		List<UnitInformation> units = GetPlayableCardUnitInfosOfType(unitType);
			
		
		if(units.Count == 1) {
			spawnCardAtRandomSpotInLane(lane, units[0]);
			spawned = true;
			
		} else if(units.Count > 1) {
			if(cheapestFirst) {
				spawnCardAtRandomSpotInLane(lane, GetCheapestUnitOfType(unitType));
			}else{
				spawnCardAtRandomSpotInLane(lane, GetMostExpansiveUnitOfType(unitType));
			}
			spawned = true;
			
		}
		return spawned;
	}
	
	/// <summary>
	/// Ties keep the earliest card; null or empty lists give null.
	/// </summary>
	private UnitInformation GetCheapestUnitOfType (UnitStatus unitType) {
		List<UnitInformation> units = GetPlayableCardUnitInfosOfType(unitType);

		if (units == null) {
			return null;
		}
		if (units.Count == 0) {
			return null;
		}
		
		if (units.Count == 1) {
			return units[0];
		}
		
		UnitInformation unit = units[0];
		
		for (int i = 1; i < units.Count; i++) {
			if(units[i].TotalCost < unit.TotalCost) {
				unit = units[i];
			}
		}
		return unit;
	}
	
	private UnitInformation GetMostExpansiveUnitOfType (UnitStatus unitType) {
		List<UnitInformation> units = GetPlayableCardUnitInfosOfType(unitType);
		
		if (units == null) {
			return null;
		}
		
		if (units.Count == 1) {
			return units[0];
		}
		
		UnitInformation unit = units[0];
		
		for (int i = 1; i < units.Count; i++) {
			if(units[i].TotalCost > unit.TotalCost) {
				unit = units[i];
			}
		}
		return unit;
	}
	
	/// <summary>
	/// Read by a later UpdateAIBehaviour call once the spawn throttle allows.
	/// </summary>
	private void setNextUnitToSpawn (UnitStatus unitType, Lane lane) {
		nextUnitToSpawn = unitType;
		currentAttackLane = lane;
	}
	
	/// <summary>
	/// Checks each enemy building against each attack spell and casts the first spell whose tower
	/// damage is strictly above that building's remaining health, then stops.
	/// </summary>
	private bool useSpellIfItCanDestroyBaseBuilding () {
		
		List<UnitInformation> spells = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
		
		if(spells == null || spells.Count == 0) {
			return false;
		}
		
		foreach(BaseBuildingInformation tower in EnemyBaseBuildings) {
			foreach(UnitInformation spell in spells) {
				if(spell.TowerDamage > tower.RemainingHealth) {
					placeSpellAtBuilding(spell, tower);
					
					return true;
				}
			}
		}
		return false;
		
	}
	
	/// <summary>
	/// Clusters all enemy entities, bases included, using the spell's radius, and casts at the
	/// centre of any cluster that holds the tower's entity.
	/// </summary>
	private void placeSpellAtBuilding (UnitInformation spell, BaseBuildingInformation tower) {
		
		List<Cluster> clusters = ClusterSystem.CalculateClustersForEntities(EnemyPlayer.OwnedEntities, spell.AreaDamageRadius);
		
		foreach(Cluster cluster in clusters) {
			foreach(ClusterNode node in cluster.Elements) {
				if(node.Entity == tower.UnitInformation.EntityRepresenting) {
					// node is a tower
					PlayCard(spell, cluster.Centre);
				}
			}
		}
	}

	protected override void HandleGameTimeChanged (float newGameTime) {
	}
}
