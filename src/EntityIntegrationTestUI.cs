/*
 * UI panel that drives EntityIntegrationTest. Once global game data is prepared, it lists every
 * unit id in the entity dropdown, and its click handlers read dropdown captions and position
 * fields to spawn, destroy or toggle behaviours.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class EntityIntegrationTestUI : MonoBehaviour {
	
	static EntityIntegrationTestUI _instance;
	/// <summary>
	/// Starts with an empty handler, so raising it without subscribers is allowed.
	/// </summary>
	public event Action OnSpawnUnitClicked = delegate { };

	public Dropdown DropDownEntity;
	public Dropdown DropDowmBehaviour;
	public Dropdown DropDownPlayerToSpawnFor;
	public InputField PosX;
	public InputField PosY;
	public InputField PosZ;
	
	public static EntityIntegrationTestUI Instance
	{
		get{
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start () 
	{
		StartCoroutine (GlobalAppData.instance.PrepareGameData (OnDataReady));
	}

	void OnDataReady(bool obj){
		List<string> dropDownOptions = new List<string> ();
		foreach (unitData unitData in GlobalAppData.instance.units) {
			dropDownOptions.Add(unitData.uniqueID);
		}
		DropDownEntity.AddOptions (dropDownOptions);
	}

	public void HandleSpawnUnitClicked(){
		// Raised before any input is parsed, so subscribers hear of the click even if the parsing
		// below throws.
		OnSpawnUnitClicked ();

		string idToSpawn = DropDownEntity.captionText.text;

		string playerSlotToSpawnFor = DropDownPlayerToSpawnFor.captionText.text;
		// The caption must exactly match a PlayerSlot name, or Enum.Parse throws.
		PlayerSlot slotToSpawnFor = (PlayerSlot)Enum.Parse(typeof(PlayerSlot), playerSlotToSpawnFor);

		// Whole numbers only: empty or decimal text throws, so nothing spawns.
		int xPos = int.Parse(PosX.text);
		int yPos = int.Parse(PosY.text);
		int zPos = int.Parse(PosZ.text);

		Vector3 spawnPos = new Vector3(xPos, yPos, zPos);
		EntityIntegrationTest.Instance.SpawnUnit(idToSpawn, slotToSpawnFor, spawnPos);
	}

	public void HandleDestroyUnitClicked(){
		EntityIntegrationTest.Instance.DestroyLoadedUnit ();
	}

	public void HandleActivateBehaviourClicked(){
		string behaviourToActivate = DropDowmBehaviour.captionText.text;
		EntityIntegrationTest.Instance.SetBehaviourActivation(behaviourToActivate, true);
	}

	public void HandleDeactivateBehaviourClicked(){
		string behaviourToActivate = DropDowmBehaviour.captionText.text;
		EntityIntegrationTest.Instance.SetBehaviourActivation(behaviourToActivate, false);
	}
}
