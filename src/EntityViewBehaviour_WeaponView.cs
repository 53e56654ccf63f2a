/*
 * Drives a turret's visual aim and shooting feedback from an AttackHandler. Each update turns the
 * handler's transform around Z toward the current target, or back to its starting local angle. The
 * turn speed ramps up exponentially while the turn direction holds, and the model is then given a
 * vertical aim angle. Attack, target-change and projectile events from the handler start or stop
 * the shoot sounds and spawn muzzle effects. The handlers are subscribed in Setup and removed on
 * destroy or when the unit is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using TrueSync;
using Warzone.Helper;
using System;

public class EntityViewBehaviour_WeaponView : EntityBehaviourBase<EntityView>
{
	#region fields

	const string LOG_TAG = "EntityViewBehaviour_WeaponView";

	public AttackHandler MyAttackHandler;

	public List<GameObject> WeaponAttackEffects;
	public List<Transform> WeaponAttackEffectLocations;

	public ShootAudioType ShootAudioType;
	public AudioSource ShootAudioSourceStart;
	public AudioSource ShootAudioSourceLoop;
	public AudioSource ShootAudioSourceStop;

	public bool RotateTurretWhileNotAttacking = true;

	public bool UseDistanceOffsetWhenAiming;
	public float OffsetFactor;


	/// <summary>
	/// Replaced at setup by the handler's TurretRotationSpeed; its natural log caps RotationTimer,
	/// so exp(timer) tops out at this speed.
	/// </summary>
	FP RotationSpeedMax = (FP)5;

	readonly FP ROTATION_SPEED_START = (FP)5;
	readonly int ROTATION_TIMER_START = 3;
	readonly int ROTATION_SPEED_INCREASE_Factor = 2;

	double RotationSpeedMaxLog;
	/// <summary>
	/// Holds local Euler angles, not a direction; only its z, in degrees, is used when there is no
	/// target.
	/// </summary>
	Vector3 StartingDirection;
	float RotationTimer;
	float CurrentRotationSpeed;
	/// <summary>
	/// Only the sign of this value is compared with the next frame's angle to detect a change of
	/// turn direction.
	/// </summary>
	float RotationLastFrame;

	#endregion

	#region properties

	public override string BehaviourId { get { return "WeaponView"; } }
	#endregion

	#region methods

	protected override void Setup (EntityModel model, EntityView behaviourHandler) {
		base.Setup (model, behaviourHandler);

		StartingDirection = MyAttackHandler.transform.localEulerAngles;

		MyAttackHandler.OnAttacking += HandleAttacking;
		MyAttackHandler.OnTargetChanged += HandleTargetChanged;
		MyAttackHandler.OnProjectileFired += HandleShot;

		RotationSpeedMax = MyAttackHandler.TurretRotationSpeed;
		RotationSpeedMaxLog = Math.Log(RotationSpeedMax.AsFloat());

		CurrentRotationSpeed = ROTATION_SPEED_START.AsFloat();
		RotationTimer = ROTATION_TIMER_START;
	}
	protected override void UpdateBehaviour () {
		if (!IsEnabled) {
			return;
		}
		if (Model.IsDestroyed) {
			return;
		}

		RotateTowardsTarget();
	}
	void RotateTowardsTarget () {
		if (Model.CurrentActionState == EntityActionState.HeldByPlayer) {
			return;
		}
		if ((Model.CurrentActionState != EntityActionState.Attacking) && !RotateTurretWhileNotAttacking) {
			return;
		}

		Vector3 currentTargetDirection = StartingDirection;
		float angleAroundZ = 0;
		// With a target, the angle is measured between the world direction to the target and the
		// turret's up axis.
		if (MyAttackHandler.CurrentAttackTarget != null) {
			currentTargetDirection = MyAttackHandler.CurrentAttackTarget.transform.position - MyAttackHandler.transform.position;

			angleAroundZ = VectorHelper.SignedAngleBetween(currentTargetDirection, MyAttackHandler.transform.up);
		} else {
			// Without a target, the starting z angle and the current z angle are each turned into
			// (sin, cos) unit vectors. The negated signed angle between them is the turn back to
			// the start.
			Vector2 targetDirWithZRot = new Vector2(Mathf.Sin(Mathf.Deg2Rad * currentTargetDirection.z), Mathf.Cos(Mathf.Deg2Rad * currentTargetDirection.z));
			Vector2 barrelDirWithZRot = new Vector2(Mathf.Sin(Mathf.Deg2Rad * MyAttackHandler.transform.localEulerAngles.z), Mathf.Cos(Mathf.Deg2Rad * MyAttackHandler.transform.localEulerAngles.z));
			angleAroundZ = -VectorHelper.Vec2SignedAngleBetween(targetDirWithZRot, barrelDirWithZRot);
		}

		// A change of sign resets the timer and keeps the old speed for this frame. Otherwise the
		// speed is exp(timer), floored at 5. With TurretRotationSpeed 30 the cap is ln 30 ≈ 3.40,
		// so after a reset the speed starts near exp(3) ≈ 20.1 and reaches 30 about 0.4 s later.
		if (Mathf.Sign(RotationLastFrame) != Mathf.Sign(angleAroundZ)) {
			RotationTimer = ROTATION_TIMER_START;
		} else {
			CurrentRotationSpeed = Mathf.Max((float) Math.Exp(RotationTimer), ROTATION_SPEED_START.AsFloat());
		}
		RotationTimer = Mathf.Min(RotationTimer + Time.deltaTime, (float)RotationSpeedMaxLog);
		RotationLastFrame = angleAroundZ;

		int direction = angleAroundZ > 0 ? 1 : -1;

		if (angleAroundZ != 0) {
			float rotationAmount = direction * Time.deltaTime * CurrentRotationSpeed;

			// When one frame's step would overshoot, the turret turns by exactly the remaining
			// angle instead.
			if (Mathf.Abs(rotationAmount) > Mathf.Abs(angleAroundZ)) {
				MyAttackHandler.transform.Rotate(new Vector3(0f, 0f, angleAroundZ));
			} else {
				MyAttackHandler.transform.Rotate(new Vector3(0f, 0f, rotationAmount));
			}
		}

		// The aim angle is sent every frame, even when no turn was needed.
		UpdateLateralAngle();
	}
	/// <summary>
	/// Reads the primary weapon's target and position, not MyAttackHandler's, and reports the
	/// result for MyAttackHandler. The angle is the elevation above the z = 0 plane, negated when
	/// the target's z is higher. For a direction of (3, 0, 4), the angle is about -53.1°, and with
	/// OffsetFactor 2 the distance 5 adds 10, giving about -43.1°.
	/// </summary>
	void UpdateLateralAngle () {
		if (Model.PrimaryWeaponAttackHandler.CurrentAttackTarget != null) {
			Entity targetEntity = Model.PrimaryWeaponAttackHandler.CurrentAttackTarget;
			Vector3 targetDirection = targetEntity.Model.Body.transform.position - Model.PrimaryWeaponAttackHandler.transform.position;

			Vector3 flattenedTargetLocalPos = targetDirection;
			flattenedTargetLocalPos.z = 0f;

			float angle = Vector3.Angle(targetDirection, flattenedTargetLocalPos);
			if (targetDirection.z > 0) {
				angle = -angle;
			}

			if (UseDistanceOffsetWhenAiming) {
				float distance = targetDirection.magnitude;
				float distanceOffset = distance * OffsetFactor;
				angle += distanceOffset;
			}

			Model.FireOnWeaponAimChanged(MyAttackHandler, angle);
		}
		else {
			Model.FireOnWeaponAimChanged(MyAttackHandler, 0f);
		}
	}
	protected override void OnDestroyBehaviour () {
		MyAttackHandler.OnAttacking -= HandleAttacking;
		MyAttackHandler.OnTargetChanged -= HandleTargetChanged;
		MyAttackHandler.OnProjectileFired -= HandleShot;
	}

	#endregion

	#region event handling

	protected override void HandleEntityDropped () {
		//currently we wont disable this handler on drop (handling targets is still usefull to see which target the entity will actually attack when dropped in enemy territory!)
	}
	/// <summary>
	/// Attack events without a target do not touch the sound.
	/// </summary>
	void HandleAttacking (Entity targetEntity) {
		if (targetEntity != null) {
			UpdatePlaySound();
		}
	}

	/// <summary>
	/// The loop source only starts when it is not already playing, so repeated attack events do not
	/// restart it. The start clip plays only with StartContinuousStop. Without a loop source,
	/// nothing plays at all.
	/// </summary>
	void UpdatePlaySound() {
		if (ShootAudioSourceLoop == null) {
			return;
		}
		if (ShootAudioSourceLoop.isPlaying){
			return;
		}

		ShootAudioSourceLoop.Play();
		if ((ShootAudioType == ShootAudioType.StartContinuousStop) && (ShootAudioSourceStart != null)) {
			ShootAudioSourceStart.Play();
		}
	}

	/// <summary>
	/// Only losing the target, a null entity, stops the loop; switching to another target keeps it
	/// running.
	/// </summary>
	void HandleTargetChanged (Entity entity) {
		if (entity == null) {
			if (ShootAudioSourceLoop == null) {
				return;
			}
			ShootAudioSourceLoop.Stop();
			if ((ShootAudioType == ShootAudioType.StartContinuousStop) && (ShootAudioSourceStop != null)) {
				ShootAudioSourceStop.Play();
			}
		}
	}
	void HandleShot (int currentMuzzle) {
		SpawnEffects(currentMuzzle);
	}

	void SpawnEffects (int currentMuzzle) {
		// currentMuzzle indexes both parallel lists; a muzzle missing from either list spawns no
		// effect.
		if ((WeaponAttackEffects.Count > currentMuzzle) && (WeaponAttackEffectLocations.Count > currentMuzzle)) {
			GameObject currentEffect = WeaponAttackEffects[currentMuzzle];
			Transform currentLocation = WeaponAttackEffectLocations[currentMuzzle];

			// The instance is placed at the muzzle's world pose; it is neither parented nor
			// destroyed here.
			GameObject thisAttackEffect = GameObject.Instantiate(currentEffect);
			thisAttackEffect.transform.position = currentLocation.position;
			thisAttackEffect.transform.rotation = currentLocation.rotation;
		}
	}

	#endregion

	#region old

	void AnimateAttack () {
		Model.FireOnShooting(MyAttackHandler);
	}

	/// <summary>
	/// Stops every assigned shoot source at once, whatever the ShootAudioType.
	/// </summary>
	protected override void BehaviourDisabled () {
		if (ShootAudioSourceStart != null) {
			ShootAudioSourceStart.Stop();
		}
		if (ShootAudioSourceLoop != null) {
			ShootAudioSourceLoop.Stop();
		}
		if (ShootAudioSourceStop != null) {
			ShootAudioSourceStop.Stop();
		}
	}
	#endregion

	#region event handling

	/// <summary>
	/// Repeats the unsubscriptions in OnDestroyBehaviour; removing the same handlers twice leaves
	/// the events unchanged.
	/// </summary>
	protected override void HandleUnitDesroyed (Entity obj) {
		MyAttackHandler.OnAttacking -= HandleAttacking;
		MyAttackHandler.OnTargetChanged -= HandleTargetChanged;
		MyAttackHandler.OnProjectileFired -= HandleShot;
	}
	#endregion
}
