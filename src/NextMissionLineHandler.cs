using UnityEngine;
using System.Collections.Generic;
using Warzone.Common;
using Warzone.System;

/// <summary>
/// Spawns travelling FX from StartPos on a timer and moves each along LineShape towards TargetPos
/// until it is older than LineLifeTime. Nothing happens before Setup is called.
/// </summary>
public class NextMissionLineHandler : MonoBehaviour
{
    private struct LineFX
    {
        public GameObject FXGameObject;     // Travelling GameObject
        public GameObject ArrowHead;        // Rotated GameObject inside ^
        public Stopwatch LifeTimeWatch;     // Independent from Travel movement
    }

    public float LineLifeTime = 5f;        // At what point all FX are destroyed. Remains constant (assumption: Normalized y-travel).

    public GameObject FxPrefab;         // Single FX starting prefab (only particle system)

    public float FxSpawnSpeed;          // After x seconds, new FX gets spawned



    public AnimationCurve LineShape;    // Shape of movement (in no-dimentional space, relatively)
    public float ShapeHeightFactor;
    public float TravelSpeed;           // Speed by which FX moves on shape (in world space, but following "LineShape")

    float MinDistance = 1.0f;

    private Stopwatch FxSpawnWatch;     // Watch triggering new particle spawn
    private List<LineFX> LineFXs;       // List for managing existing FX
    private Vector3 StartPos;           // Start position of FX movement
    private Vector3 TargetPos;          // Target Position for "LineShape" waypoint fitting

    ParabelFollowPosCalculator PosCalculator;


    /// <summary>
    /// Can be called again; it replaces the list and the spawn watch without destroying FX already
    /// spawned, so call Reset first.
    /// </summary>
    public void Setup(Vector3 startPos, Vector3 targetPos) //Setting and positioning available in Unity here
    {
        LineFXs = new List<LineFX>();
        PosCalculator = new ParabelFollowPosCalculator();
        StartPos = startPos;
        TargetPos = targetPos;

        FxSpawnWatch = new Stopwatch();
        FxSpawnWatch.OnTimeIsUp += SpawnFx;
        FxSpawnWatch.Start(FxSpawnSpeed);

        SetupFinished = true;
    }

    private void SpawnFx()
    {
        // Resetting before spawning makes the watch fire again every FxSpawnSpeed seconds instead
        // of only once.
        FxSpawnWatch.Reset();

        GameObject fx = Instantiate(FxPrefab, StartPos, Quaternion.identity);
        LineFX lfx = new LineFX
        {
            FXGameObject = fx,
            ArrowHead = fx.transform.FindChild("ArrowHead").gameObject,
            LifeTimeWatch = new Stopwatch()
        };
        // The lifetime watch never fires; it only counts elapsed time, and Update compares that
        // time with LineLifeTime.
        lfx.LifeTimeWatch.Start(float.PositiveInfinity);
        LineFXs.Add(lfx);
    }

    bool SetupFinished = false;

    private void Update()
    {
        if (!SetupFinished) return;

        FxSpawnWatch.UpdateTime();

        // Survivors are copied into a new list so that destroyed entries can be dropped without
        // removing items from the list being iterated.
        List<LineFX> tempLineFXs = new List<LineFX>();

        for (int i = 0; i < LineFXs.Count; i++)
        {
            LineFXs[i].LifeTimeWatch.UpdateTime();

            // Can be outsourced to own "Line" class...
            ParabelFollowPosCalculator.Config cfg = new ParabelFollowPosCalculator.Config()
            {
                StartPos = StartPos,
                TargetPos = TargetPos,
                PositionCurve = LineShape,
                PosHeightFactor = ShapeHeightFactor,
                TravelSpeed = TravelSpeed,
                TravelMinDistance = MinDistance,
                HeightAxis = ParabelFollowPosCalculator.HeightAxis.y  // If used, set rotation-variable to 0
            };
            // The same calculator is reconfigured for every FX, so each result depends only on
            // that FX's own elapsed time.
            PosCalculator.Setup(cfg);
            ParabelFollowPosCalculator.Result pcr = PosCalculator.CalculateNewPosition(LineFXs[i].LifeTimeWatch.TimePassedSinceStart);
            // An FX still gets its position calculated in the frame it expires, but it is
            // destroyed there instead of being moved.
            if (LineFXs[i].LifeTimeWatch.TimePassedSinceStart < LineLifeTime)
            {
                LineFXs[i].FXGameObject.transform.position = pcr.NewPos;
                LineFXs[i].ArrowHead.transform.LookAt(TargetPos);       // Uneffective but cheaper than reiterating and comparing results CPU-wise
                tempLineFXs.Add(LineFXs[i]);
            }
            else
                Destroy(LineFXs[i].FXGameObject);
        }

        LineFXs = tempLineFXs;
    }

    public void Reset()
    {
        // Guards against Reset running before Setup has created the list.
        if (LineFXs == null) return;

        foreach (LineFX lfx in LineFXs)
        {
            Destroy(lfx.FXGameObject);
        }
        LineFXs.Clear();
        FxSpawnWatch.Stop();
    }
}
