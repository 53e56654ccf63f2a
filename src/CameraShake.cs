/*
 * Shakes a set of cameras by jittering them around fixed base positions for a set time. Shake
 * captures each camera's position the first time it is called and starts the timer. While the
 * timer runs, Update moves every camera to its base position plus one shared random offset each
 * frame, then advances the timer. When time is up, StopShake puts the cameras back on their stored
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last CameraShake to wake is the one other code reaches.
    /// </summary>
    public static CameraShake Instance;

    public float ShakeDuration;
    /// <summary>
    /// This and BotRightMaxShakePos bound the random offset per axis, e.g. (-0.2, 0.1) and (0.2,
    /// -0.1) give x in [-0.2, 0.2] and y in [-0.1, 0.1].
    /// </summary>
    public Vector2 TopLeftMaxShakePos;
    public Vector2 BotRightMaxShakePos;
    public List<Camera> TargetCams;

    /// <summary>
    /// Indexed in step with TargetCams, so cameras must not be added or reordered after the first
    /// Shake.
    /// </summary>
    private List<Vector3> TargetCamsOriginalPos;
    private Warzone.System.Stopwatch ShakeTimer;

    private void Awake()
    {
        Instance = this;
        ShakeTimer = new Warzone.System.Stopwatch(Warzone.System.StopWatchUpdateType.UnscaledTime);
        // Subscribing here lets the timer itself end the shake and restore positions, with no
        // polling in Update.
        ShakeTimer.OnTimeIsUp += StopShake;
        TargetCamsOriginalPos = new List<Vector3>(TargetCams.Count);
    }

    public void Shake()
    {
        // First call to shake , store the original pos of the cameras
        if (TargetCamsOriginalPos.Count == 0)
        {
            foreach (var camera in TargetCams)
            {
                TargetCamsOriginalPos.Add(camera.transform.position);
            }
        }

        // Calling Shake while already shaking restarts the timer, but the stored base positions
        // stay the same.
        ShakeTimer.Start(ShakeDuration);
    }

    private void Update()
    {
        if (ShakeTimer.IsRunning)
        {
            UpdateShake();
            ShakeTimer.UpdateTime();
        }
    }

    private void UpdateShake()
    {
        // One offset per frame is shared by all cameras, so they move together.
        Vector2 newShakePos = GetRandomPos();

        for (int i = 0; i < TargetCams.Count; i++)
        {
            TargetCams[i].transform.position = TargetCamsOriginalPos[i] + newShakePos.ToVector3();
        }
    }

    private void StopShake()
    {
        ShakeTimer.Stop();
        for (int i = 0; i < TargetCams.Count; i++)
        {
            TargetCams[i].transform.position = TargetCamsOriginalPos[i];
        }
    }

    private Vector2 GetRandomPos()
    {

        float xPos = Random.Range(TopLeftMaxShakePos.x, BotRightMaxShakePos.x);
        float yPos = Random.Range(TopLeftMaxShakePos.y, BotRightMaxShakePos.y);

        return new Vector2(xPos, yPos);
    }
}
