/*
 * Moves its object in a straight line from its current position to a target over a fixed time,
 * with LerpCurve shaping the progress. A Stopwatch drives the motion, and FinishLerp snaps the
 * object exactly onto the target when time runs out.
 */
using UnityEngine;
using Warzone.System;

public class PositionLerper : MonoBehaviour
{
    private Vector3 TargetPosition;
    private Vector3 StartingPosition;
    private Vector3 LerpDirection { get { return (TargetPosition - StartingPosition).normalized; } }
    private Vector3 LerpTotalDistance { get { return TargetPosition - StartingPosition; } }
    private Stopwatch LerpTimer;
    private bool Lerping { get { return LerpTimer != null ? LerpTimer.IsRunning : false; } }

    public AnimationCurve LerpCurve;

    public void LerpToPosition(Vector3 targetPos, float lerpTime)
    {
        TargetPosition = targetPos;
        StartingPosition = transform.position;
        LerpTimer = new Stopwatch();
        LerpTimer.Start(lerpTime);
        LerpTimer.OnTimeIsUp += FinishLerp;
    }

    void Update()
    {
        if (!Lerping)
            return;

        LerpTimer.UpdateTime();

        float lerpPercent = LerpCurve.Evaluate(LerpTimer.TimePastNormalized);
        
        // A curve value of 0.5 puts the object halfway along the start-to-target vector, and
        // values above 1 overshoot the target.
        transform.position = StartingPosition + (LerpTotalDistance * lerpPercent);
    }

    private void FinishLerp()
    {
        LerpTimer.OnTimeIsUp -= FinishLerp;
        LerpTimer.Stop();
        transform.position = TargetPosition;
    }

}
