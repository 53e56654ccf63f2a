/*
 * Test harness that spawns one entity from a unit id, sets it up, and lets callers toggle its
 * behaviours or destroy it. Awake publishes the instance through Instance, which the test UI and
 * UnitSpawner call into. SpawnUnit loads a prefab and takes a config from the global unit
 * dictionary or from the built-in dummy configs. It then sets up the model, the controller and the
 * view in that order, and finally drops the entity. Only the latest spawned entity is tracked, and
 * every behaviour call acts on it.
 */
using UnityEngine;

public class EntityIntegrationTest : MonoBehaviour {

	public GameObject MoveTarget;
	
	/// <summary>
	/// Assigned in Awake, so Instance is null before then and refers to whichever instance woke
	/// last.
	/// </summary>
	static EntityIntegrationTest _instance;

	/// <summary>
	/// Overwritten by each SpawnUnit, so only the latest spawn can be controlled.
	/// </summary>
	public Entity TestedEntity;
	
	public static EntityIntegrationTest Instance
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
		// Prepares view id generation and the shared random seed once at startup.
		PhotonViewIdGenerator.Setup(2,1000);

		SeededRandomizer.Instance.CreateAndSyncSeed();
	}

	public void SpawnUnit(string id, PlayerSlot playerToSpawnFor, Vector3 spawnPos){
		// The previous entity only triggers a warning and is not destroyed: the field is
		// overwritten and the old object stays in the scene.
		if (TestedEntity != null){
			Debug.LogWarning("Theres already an instantiated entity! You will lose connection to it.");
		}

		// Units is searched before Tests, so a Units prefab wins when both folders hold the same
		// id.
		GameObject unitModel = Resources.Load("Units/" + id) as GameObject;
		if (unitModel == null){
			unitModel = Resources.Load("Tests/" + id) as GameObject;
		}
		GameObject instantiatedEntity = GameObject.Instantiate(unitModel, spawnPos, Quaternion.identity);
		TestedEntity = instantiatedEntity.GetComponent<Entity>();

		EntityConfig entityConfig = null;
		// Ids in the global unit dictionary get their level 1 config. Any other id falls back to
		// the built-in dummy configs, which throw for ids they do not know.
		if (GlobalAppData.instance.unitsDictionary.ContainsKey(id)){
			entityConfig = EntityConfig.GetConfigForUnitId(id, 1);
		} else {
			entityConfig = GetDummyConfigForUnit (id);
		}
		TestedEntity.Model.IsGhost = false;

		SetupModel(TestedEntity.Model, entityConfig, playerToSpawnFor);
		SetupController (TestedEntity.Controller);
		SetupView (TestedEntity.Model, TestedEntity.View);

		// Dropped only after the model, controller and view are initialised.
		TestedEntity.Model.DropEntity ();
	}
	
	void SetupModel (EntityModel model, EntityConfig config, PlayerSlot playerSlot){

		model.CurrentActionState = EntityActionState.Idle;
		model.Setup(config, MoveTarget);
		model.PlayerSlotBelongingTo = playerSlot;
	}
	
	void SetupController(EntityController controller){
		controller.Initialize();
	}
	
	void SetupView(EntityModel model, EntityView view){
		view.Initialize ();
	}

	/// <summary>
	/// Maps a behaviour name to controller and view behaviour names and sets both to the new state.
	/// For example, MoveDirect switches the controller's GoToWaypoint and the view's Moving.
	/// BehaviourTree has no view part, and an unknown name changes nothing. Requires a spawned
	/// TestedEntity.
	/// </summary>
	public void SetBehaviourActivation(string behaviour, bool newActivationState){
		string controllerBehaviour = string.Empty;
		string viewBehaviour = string.Empty;
		switch(behaviour){
			case "MoveAlongPath":
				controllerBehaviour = "FollowPath";
				viewBehaviour = "Moving";
				break;
			case "MoveDirect":
				controllerBehaviour = "GoToWaypoint";
				viewBehaviour = "Moving";
				break;
			case "BehaviourTree":
				controllerBehaviour = "BehaviourTree";
				viewBehaviour = string.Empty;
				break;
			case "Attacking":
				controllerBehaviour = "Attacking";
				viewBehaviour = "WeaponView";
				break;
			case "Aggroable":
				controllerBehaviour = "Aggroable";
				viewBehaviour = "Moving";
				break;
			default:
				//target invalid. do nothing.
				return;
		}
		if (controllerBehaviour != string.Empty){
			TestedEntity.Controller.SetBehaviourActivation(controllerBehaviour, newActivationState);
		}
		if (viewBehaviour != string.Empty){
			TestedEntity.View.SetBehaviourActivation(viewBehaviour, newActivationState);
		}
	}

	public void DestroyLoadedUnit(){
		if (TestedEntity == null){
			Debug.Log("Cannot destroy entity. Entity has not been created and is null!");
			return;
		}
		GameObject.Destroy(TestedEntity.gameObject);
	}

	/// <summary>
	/// Builds a config for one of four hard-coded test ids and throws for any other id.
	/// </summary>
	private EntityConfig GetDummyConfigForUnit(string id){
		EntityConfig ec = null;
		switch (id){
		case("TestTank"):
			WeaponConfig wepConfig2 = new WeaponConfig(){
				WeaponType = WeaponType.Primary,
				AttackRange = 20,
				AttackSpeed = 3,
				TurretRotationSpeed = 50,
				WeaponEffectDefinition = new WeaponEffectDefinition(){
					EffectValue = 100,
					AreaEffectRadius = 0
				},
				PlayerSideFilter = new System.Collections.Generic.List<PlayerSlot>(){PlayerSlot.Player1, PlayerSlot.Player2},
				AttackTargetTypes = UnitType.Building | UnitType.Ground
			};
			// Ground unit with one primary weapon of range 20 that hits buildings and ground units
			// of both player slots, and that aggroes on buildings within 9.
			ec = new EntityConfig(){
				CPCost = 2,
				Level = 1,
				Count = 1,
				AggroRange = 9,
				MaxHealth = 2000,
				DeployTime = 2,
				UnitType = UnitType.Ground,
				CardType = CardType.Normal,
				AggroTypes = UnitType.Building,
				MoveSpeed = 2,
				WeaponConfigs = new System.Collections.Generic.Dictionary<WeaponType, WeaponConfig>(){
		{WeaponType.Primary, wepConfig2}},
				LifeTime = 0,
				StatModEffects = null,
				SpellConfig = null
			};
			break;
		case("TestBase"):
			WeaponConfig wepConfig = new WeaponConfig(){
				WeaponType = WeaponType.Primary,
				AttackRange = 20,
				AttackSpeed = 1,
				WeaponEffectDefinition = new WeaponEffectDefinition(){
					EffectValue = 5,
					AreaEffectRadius = 0
				},
				PlayerSideFilter = new System.Collections.Generic.List<PlayerSlot>(){PlayerSlot.Player1, PlayerSlot.Player2},
				AttackTargetTypes = UnitType.Ground
			};
			// Stationary building with zero move speed and zero aggro range, whose weapon only
			// hits ground units.
			ec = new EntityConfig(){
				CPCost = 2,
				Level = 1,
				Count = 1,
				AggroRange = 0,
				MaxHealth = 200,
				UnitType = UnitType.Building,
				CardType = CardType.None,
				MoveSpeed = 0,
				WeaponConfigs = new System.Collections.Generic.Dictionary<WeaponType, WeaponConfig>(){
		{WeaponType.Primary, wepConfig}},
				LifeTime = 0,
				StatModEffects = null,
				SpellConfig = null
			};break;
		case("TestFlying"):
			// Air unit with no weapon configs.
			ec = new EntityConfig(){
				CPCost = 2,
				Level = 1,
				Count = 1,
				AggroRange = 8,
				AggroTypes = UnitType.Building,
				MaxHealth = 200,
				UnitType = UnitType.Air,
				CardType = CardType.Normal,
				MoveSpeed = 2,
				WeaponConfigs = null,
				LifeTime = 0,
				StatModEffects = null,
				SpellConfig = null
			};break;
		case("TestConquerPlatform"):
			// Weaponless building with 1 health and a CPCost of 0.
			ec = new EntityConfig(){
				CPCost = 0,
				Level = 1,
				Count = 1,
				AggroRange = 8,
				AggroTypes = UnitType.Building,
				MaxHealth = 1,
				UnitType = UnitType.Building,
				CardType = CardType.None,
				MoveSpeed = 0,
				WeaponConfigs = null,
				LifeTime = 0,
				StatModEffects = null,
				SpellConfig = null
			};break;
		default:
			throw new System.Exception ("Couldn't find ID: " + id);
		}

		return ec;
	}

}
