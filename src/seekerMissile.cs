/*
 * Missile variant whose per-frame update follows FollowParabel by the elapsed fraction of
 * straight-line travel time, and calls Explode once that fraction reaches 1.
 */
using UnityEngine;

public class SeekerMissile : Missile
{
    #region Properties

    float TotalTimeToReachTargetEntity
    {
        // Uses the same formula as the base TotalTimeToReachTargetLocation, measured to
        // TargetLocation rather than to the entity.
        get { return 1 / Speed * TotalDistanceToTargetLocation; }
    }

    #endregion //Properties

    #region Methods

    protected override void UpdateProjectile()
    {
        float travelTimeNormalized = LifetimeWatch.TimePassedSinceStart / TotalTimeToReachTargetEntity;

        if (travelTimeNormalized < 1)
        {
            FollowParabel(travelTimeNormalized, TravelVectorToLocation);
        }
        else
        {
            Explode();
        }
    }

    #endregion //Methods
}
