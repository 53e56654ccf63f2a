using UnityEngine;

/// <summary>
/// Calculates a "force controlled" new position of an object that travels on a parabel path, based on passed time, start and end position,
/// and speed.
/// </summary>
public class ParabelFollowPosCalculator
{
    public class Config
    {
        public Vector3 StartPos;
        public Vector3 TargetPos;
        public AnimationCurve PositionCurve;
        public float PosHeightFactor;
        public float TravelMinDistance;
        public float TravelSpeed;
        public HeightAxis HeightAxis;
    }

    public enum HeightAxis
    {
        x,
        y,
        z
    }

    private Config CurrentConfig;

    private float TotalDistanceToTargetLocation { get { return (CurrentConfig.TargetPos - CurrentConfig.StartPos).magnitude; } }
    private Vector3 TravelVectorToLocation { get { return CurrentConfig.TargetPos - CurrentConfig.StartPos; } }
    /// <summary>
    /// Distance divided by speed, e.g. 10 units at speed 5 gives 2 seconds.
    /// </summary>
    private float TotalTimeToReachTargetLocation { get { return (1f / CurrentConfig.TravelSpeed) * TotalDistanceToTargetLocation; } }

    /// <summary>
    ///  Configures the calculator. When not configured or reconfigured the calculator will still return the last calculated values.
    /// </summary>
    public void Setup(Config config)
    {
        // The config is kept by reference, so later changes to it affect the following
        // calculations.
        CurrentConfig = config;
    }

    /// <summary>
    /// Calculates a new position based on """force """ and start, target position, so that a certain position along
    /// the AnimationCurve (CurrentConfig.PositionCurve) gives its position factor (f(x), co domain: [0,1]) to multiply the distance between target and own 
    /// position.
    /// Has its own function to improve clarity. 
    /// </summary>
    /// <param name="travelTimePassed">Passed time so far since the start of the parabel path travel.</param>
    public Result CalculateNewPosition(float travelTimePassed)
    {
        Result result = new Result();

        // Clamped so the object never overshoots. With zero distance the total time is 0 and the
        // division gives infinity or NaN; Mathf.Min then returns 1, so the target counts as
        // reached at once.
        float travelTimeNormalized = Mathf.Min(travelTimePassed / TotalTimeToReachTargetLocation, 1f);
        float minDistFactor = EvaluateMinDistanceFactor(); // For situations where very short travel distances are used.

        System.Diagnostics.Debug.Assert(minDistFactor >= 0f);    // Internal error

        // For example, curve value 0.5, PosHeightFactor 2 and a distance factor of 1 give a height
        // of 1.
        float newHeight = CurrentConfig.PositionCurve.Evaluate(travelTimeNormalized) * CurrentConfig.PosHeightFactor * minDistFactor;

        result.NewPosMappedToGround = CalculateNewGroundPosition(travelTimeNormalized);
        Vector3 newPos = result.NewPosMappedToGround;
        result.NewPosHeightOnly = Vector3.zero;

        switch (CurrentConfig.HeightAxis)
        {
            case HeightAxis.x:
                // Only the height axis is offset. NewPosHeightOnly keeps that axis's ground
                // coordinate plus the height and zeros elsewhere.
                result.NewPosHeightOnly = new Vector3(newHeight + result.NewPosMappedToGround.x, 0f, 0f);
                newPos.x = result.NewPosHeightOnly.x;
                break;
            case HeightAxis.y:
                result.NewPosHeightOnly = new Vector3(0f, newHeight + result.NewPosMappedToGround.y, 0f);
                newPos.y = result.NewPosHeightOnly.y;
                break;
            case HeightAxis.z:
                // On z the height is subtracted, so the arc rises toward negative z.
                result.NewPosHeightOnly = new Vector3(0f, 0f, -newHeight + result.NewPosMappedToGround.z);
                newPos.z = result.NewPosHeightOnly.z;
                break;
            default:
                break;
        }

        result.NewPos = newPos;

        System.Diagnostics.Debug.Assert(travelTimeNormalized <= 1f);
        // Because of the clamp above, this is true exactly when the full travel time has passed.
        result.ReachedTarget = travelTimeNormalized >= 1f;

        return result;
    }


    // Calculates the new position along a direct line towards the traveling target based on the normalized time that has passed 
    // of the total travel time (distance by speed).
    private Vector3 CalculateNewGroundPosition(float travelTimeNormalized)
    {
        Vector3 newPos = CurrentConfig.StartPos + TravelVectorToLocation * travelTimeNormalized;

        return newPos;
    }

    // without this, if target distance is < maxHeight, height will be based on the maxHeight always!
    // So we do this to support a different sized Canvas being used as the basis for the target position
    private float EvaluateMinDistanceFactor()
    {
        if (CurrentConfig.TravelMinDistance == 0f)
            return 1f;
        else
        {
            // Quadratic falloff: with TravelMinDistance 4 and distance 2 the factor is 4/16 =
            // 0.25, so short hops arc lower. A TravelMinDistance of 0 disables it.
            float d = TotalDistanceToTargetLocation <= CurrentConfig.TravelMinDistance ? TotalDistanceToTargetLocation * TotalDistanceToTargetLocation / (CurrentConfig.TravelMinDistance * CurrentConfig.TravelMinDistance) : 1f;
            return d;
        }
    }

    public struct Result
    {
        public Vector3 NewPos;                          // The new calculated position
        public Vector3 NewPosMappedToGround;            // Position as if the object would travel on ground
        public Vector3 NewPosHeightOnly;                // position based on height axis only -  from NewPosMappedToGround
        public bool ReachedTarget;                      // Tells wether the traveling object reached its target
    }
}
