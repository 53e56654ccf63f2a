/*
 * Applies one configured death effect whenever the entity's health is at zero or below. Every
 * health change is checked, and once the model reports destroyed the checks do nothing. The
 * effects are plain killing, switching to the player who last dealt damage, suicide damage, camera
 * shake, spawning a unit, or delayed area damage. An unknown type throws.
 */
using UnityEngine;
using System.Collections;
using Warzone.System;

public class EntityControlBehaviour_KillEffectHandler : EntityBehaviourBase<EntityController> {
	public DestroyBehaviourType Type;

	public override string BehaviourId {
		get {
			return "KillEffect";
		}
	}

	protected override void Setup (EntityModel model, EntityController behaviourHandler) {
		base.Setup (model, behaviourHandler);
		Model.OnCurrentHealthChanged += HandleHealthChanged;
	}

	private void HandleHealthChanged (Entity entity, float oldValue, float newValue, bool self) {
		// Reads the model's current health rather than newValue, so any change that leaves health
		// at or below zero triggers the effect.
		if (Model.CurrentHealth <= 0) {
			HandleKilled ();
		}
	}

	private void HandleKilled () {
		if (Model.IsDestroyed) {
			return;
		}
		// Only DestroyUnit and Suicide call Kill here; the other effects do not.
		switch (Type) {
			case DestroyBehaviourType.DestroyUnit:
				Model.Kill ();
				break;
			case DestroyBehaviourType.SwitchSide:
				SwitchToOtherPlayer ();
				break;
			case DestroyBehaviourType.Suicide:
				DealSuicideDamage ();
				Model.Kill ();
				break;
			case DestroyBehaviourType.ShakeCamera:
			    ShakeCamera ();
			    break;
		    case DestroyBehaviourType.SpawnUnits:
		        SpawnUnits ();
		        break;
		    case DestroyBehaviourType.DealDamage:
		        DealOnDeathDamage ();
		        break;
			default:
				throw new System.Exception ("KilLEffectHandler: Unhandled DestroyBehaviourType: " + Type);
		}
	}

    /// <summary>
    /// Captures the slots, the damage definition and the position now, so the delayed damage lands
    /// where the unit died and for the side it belonged to then.
    /// </summary>
    private void DealOnDeathDamage () {
        var delay = Model.EntityConfig.DeathDamageDelay;
        var ownPlayerSlot = Model.PlayerSlotBelongingTo;
        var enemyPlayerSlot = Player.GetEnemySlotForSlot (Model.PlayerSlotBelongingTo);
        var dmgDef = Model.EntityConfig.OnDeathDamageDef;
        var pos = Model.OwnEntity.transform.position;

        CoroutineManager.Instance.RunCoroutine (Co_DealDamageAfterDelay (delay, ownPlayerSlot, enemyPlayerSlot, dmgDef, pos));
    }

    private IEnumerator Co_DealDamageAfterDelay (float delay, PlayerSlot playerSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef, Vector3 pos) {
        // Waits the configured delay, then still uses the entity as the damage source when the
        // damage is dealt.
        yield return new WaitForSeconds (delay);
        var dmgHandler = new AreaDamageHandler (Model.OwnEntity, null, playerSlot, enemySlot);
        dmgHandler.DamageAllEnemyEntitiesAtLocation (dmgDef, pos);
    }

    /// <summary>
    /// A throwaway spawner creates one unit of the configured id at the body's position for the
    /// same player, and is then destroyed.
    /// </summary>
    private void SpawnUnits () {
	    var unitSpawner = new UnitSpawner ();
        unitSpawner.Setup (Model.OwnEntity, () => { return Model.EntityConfig.SpawnLevel; }, null);

	    var ownPlayerSlot = Model.PlayerSlotBelongingTo;
	    var unitIdToSpawn = Model.EntityConfig.OnDeathUnitSpawnId;
	    var spawnPos = Model.Body.transform.position;

        unitSpawner.SpwanUnit (ownPlayerSlot, unitIdToSpawn, spawnPos);
        unitSpawner.Destroy ();
    }

    private void ShakeCamera() {
        if (CameraShake.Instance != null) {
            CameraShake.Instance.Shake();
        } else {
            Debug.Log("Missing Camera Shake");
        }
    }

	private void DealSuicideDamage() {
		Model.FireOnSuicideDamage ();
	}

	/// <summary>
	/// Switches to the last player who dealt damage and revives at once, unless the GenericData
	/// flag NeedsToRecoverAfterSwitch is set.
	/// </summary>
	private void SwitchToOtherPlayer () {
		Debug.Log ("Switching to other side: " + Model.LastPlayerDealingDamage);
		Model.SwitchPlayer (Model.LastPlayerDealingDamage);
		if (!Model.GenericData.GetBool ("NeedsToRecoverAfterSwitch")) {
			Model.Revive();
		}
	}

	protected override void OnDestroyBehaviour () {
		Model.OnCurrentHealthChanged -= HandleHealthChanged;
	}
}
