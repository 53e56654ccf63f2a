/*
 * Flies an area-damage missile along a height curve toward a ground position. It explodes there,
 * or earlier at an enemy shield lying in its path. Initialize checks for such a shield, records
 * what fraction of the path lies before it, runs Setup, and configures a
 * ParabelFollowPosCalculator from the serialized curve, height factor, minimum distance and speed.
 * Each update asks the calculator for the position at the elapsed time until the normalized travel
 * time reaches that fraction. Explode then moves the target location to the cut-off point, deals
 * damage and reports the hit.
 */
using System;
using UnityEngine;

public class Missile : ProjectileBase {

    public override void Initialize(Entity shootingEntity, Vector3 targetPos, PlayerSlot playerDealingDmg, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
    {
        this.ShootingEntity = shootingEntity;

        ShieldTestResult res = TestForShieldInWay(this.transform.position, targetPos);

        // Only a shield owned by the enemy slot shortens the flight; any other shield is ignored.
        if (res.ShieldIsInTheWay && res.ShieldEntity.Model.PlayerSlotBelongingTo == enemySlot)
        {
            if (TargetEntity != null)
            {
                //UNREGISTER FROM DESTROYED EVENT FROM PREVIOUS ENTITY
                TargetEntity.Model.OnDestroyed -= this.HandleEntityDestroyed;

                //Use shield as our new target
                TargetEntity = res.ShieldEntity;

                //Make sure we didn't do this with the previous target
                TargetEntity.Model.OnDestroyed += this.HandleEntityDestroyed;
            }

            float pathLength = (this.transform.position - targetPos).magnitude;
            float shieldHitLength = (this.transform.position - res.HitPos.ToVector3()).magnitude;

            // This is the fraction of the path flown before impact. For example, a 10 unit path
            // with the shield hit 4 units out gives 0.4, so the missile explodes at 40 percent of
            // its travel time.
            this.NoramlizedTravelDistanceUntilHit = shieldHitLength/pathLength;
        }

        this.Setup(targetPos, playerDealingDmg, enemySlot, dmgDef);
        
        // This is an exact type check, so subclasses skip the warning.
        if (this.GetType() == typeof(Missile))
        {
            if (this.DamageHandler.GetType() != typeof(AreaDamageHandler))
            {
                Debug.LogWarning("Missile: Using missile without AoE Damage. This is not supported.");
            }
        }
        
        //Make sure to set rotation to zero, so we can calculate the bodies rotation from it
        this.transform.rotation = Quaternion.Euler(0, 0, 0);

        //make sure the body is in the right direction
        this.ProjectileBody.transform.LookAt(this.TargetLocation);

        //Set up possition calculator
        this.ParabelPosCalculator = new ParabelFollowPosCalculator();

        ParabelFollowPosCalculator.Config parabelConfig = new ParabelFollowPosCalculator.Config()
        {
            StartPos = this.StartPos,
            TargetPos = targetPos,
            PositionCurve = this.ProjectileHeightCurve,
            PosHeightFactor = this.HeightFactor,
            TravelMinDistance = this.MinDistance,
            TravelSpeed = this.Speed,
            HeightAxis = ParabelFollowPosCalculator.HeightAxis.z
        };

        this.ParabelPosCalculator.Setup(parabelConfig);
    }

    [SerializeField] AnimationCurve ProjectileHeightCurve;
	[SerializeField] AnimationCurve ProjectileRotationCurve;

    [SerializeField] float HeightFactor = 1.0f;
    [SerializeField] float RotationFactor = 1.0f;
	[SerializeField] float MinDistance;

	Vector3 PositionLastFrame;

    float NoramlizedTravelDistanceUntilHit = 1.0f;

    ParabelFollowPosCalculator ParabelPosCalculator;

    const string LOG_TAG = "Missile";

	protected override void UpdateProjectile()
    {
        if (this.TravelTimeNormalized < this.NoramlizedTravelDistanceUntilHit)
        {
            this.FollowParabel(this.TravelTimeNormalized, this.TravelVectorToLocation);
        }
        else
        {
            this.Explode();
        }
    }

    protected virtual void FollowParabel(float travelTimeNormalized, Vector3 travelVectorToTarget)
    {
        // The calculator works from elapsed seconds, not from the normalized values passed in.
        ParabelFollowPosCalculator.Result res = this.ParabelPosCalculator.CalculateNewPosition(this.LifetimeWatch.TimePassedSinceStart);
        
        //Update attachee based objects position
        this.transform.position = res.NewPosMappedToGround;

		//Update projectile body position
		this.ProjectileBody.transform.position = res.NewPos;
       
        // Velocity is the body's displacement since the last frame, so the body turns to face
        // along its curved path.
        Vector3 vel = this.ProjectileBody.transform.position - this.PositionLastFrame;
		this.ProjectileBody.transform.LookAt(this.ProjectileBody.transform.position + vel);

		PositionLastFrame = ProjectileBody.transform.position;
    }

    protected virtual void Explode()
    {
        // Only an exact Missile insists on a radius; subclasses skip this check.
        if (this.GetType() == typeof(Missile))
        {
            if (this.DamageDefinition.AreaEffectRadius <= 0)
            {
                throw new System.Exception("Missile: DamageDefinition does not specifiy an area damage radius which is necessary for misisles!");
            }
        }
        
        //Update Target Pos
        this.TargetLocation = this.StartPos + this.TravelVectorToLocation * this.NoramlizedTravelDistanceUntilHit;
        // Damage is dealt after TargetLocation has been moved to the cut-off point, e.g. a
        // fraction of 0.4 places it 40 percent of the way from StartPos.
        this.DealDamage();
        this.FireOnHitTarget();
    }
}
