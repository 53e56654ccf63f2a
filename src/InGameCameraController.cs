/*
 * Moves the main camera and the per-player entity cameras along a path set by vertical drag, once
 * the zoom-in animation has finished. A normalized position from 0 to 1 along the path between
 * CameraPositions[0] and CameraPositions[1] is kept and changed by drag input. From it the main
 * camera's position is computed, and the entity cameras' positions, which are mirrored in x for
 * Player2. Animator triggers start the zoom-in, game-over and overtime animations. State
 * behaviours on the animator report when zoom-in and zoom-out finish.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameCameraController : MonoBehaviour
{
    public event System.Action<Vector3> OnDeltaMapCamChange = delegate { };
    public event System.Action OnZoomInAnimationFinished = delegate { };
    public event System.Action OnZoomOutAnimationFinished = delegate { };

    public bool AllowDraggingCamera;
    public List<Vector3> EntityCamerasStartPos;
    public List<Camera> EntityCamerasForPlayers;
    public Vector3 ThisCamStartPos;

    public List<Transform> CameraPositions;
    public Animator MainAnimator;

    public static InGameCameraController Instance;
    /// <summary>
    /// Stays false until the "ZoomInFinished" state is entered, and dragging is ignored before
    /// then.
    /// </summary>
    private bool InAnimationFinished;

    /// <summary>
    /// Turns drag delta into path fraction. For example, a drag delta y of 200 times 0.001 moves
    /// the position by 0.2 of the path.
    /// </summary>
    public float PosChangeFactor = .001f;
    public float CurrentCamPosNormalized;

    /// <summary>
    /// Points from CameraPositions[1] to CameraPositions[0]. With fewer than two positions it is
    /// zero, which freezes drag movement.
    /// </summary>
    public Vector3 TravelTotalPath
    {
        get
        {
            if(CameraPositions.Count > 1)
                return CameraPositions[0].position - CameraPositions[1].position;
            else return Vector3.zero;
        }
    }

    public Vector3 TravelVector
    {
        get
        {
            if (CameraPositions.Count > 1)
                return (CameraPositions[0].position - CameraPositions[1].position).normalized;
            else return Vector3.zero;
        }
    }

    public void Awake()
    {
        Instance = this;
    }

    public void PlayZoomIn()
    {
        MainAnimator.SetTrigger("Play");
    }

    internal void PlayZoomOut()
    {
        MainAnimator.SetTrigger("Gameover");
    }

    public void Start()
    {
        EntityCamerasStartPos = new List<Vector3>();
        // The first entity camera starts at CameraPositions[0]. The second starts at the same
        // point with x and y negated, a point mirrored through the origin.
        EntityCamerasStartPos.Add(CameraPositions[0].transform.position);

        var pos = CameraPositions[0].transform.position;
        pos.x *= -1;
        pos.y *= -1;
        EntityCamerasStartPos.Add(pos);

        ThisCamStartPos = CameraPositions[0].transform.position;

        Level.Instance.OnGameStateChanged += HandleGameStateChanged;

        //Suscribe to the animator events on the camera movements
        var handlerArray = MainAnimator.GetBehaviours<AnimatorEnteredState>();
        List<AnimatorEnteredState> handlerList = new List<AnimatorEnteredState>(handlerArray);

        handlerList.ForEach(
            (x) =>
            {
                // Behaviours are matched by their StateId string, so those strings must equal the
                // ids set on the animator states.
                switch (x.StateId)
                {
                    case "ZoomInFinished":
                        x.OnStateEntered += HandleZoomInFinished;
                        break;
                    case "ZoomOutFinished":
                        x.OnStateEntered += HandleZoomOutFinished;
                        break;
                }
            }
        );
    }

    private void HandleGameStateChanged(GameState newState)
    {
        switch (newState)
        {
            case GameState.Overtime:
                MainAnimator.SetTrigger("Overtime");
                break;
        }
    }

    private void HandleZoomInFinished()
    {
        InAnimationFinished = true;
        OnZoomInAnimationFinished();
    }

    private void HandleZoomOutFinished()
    {
        OnZoomOutAnimationFinished();
    }

    private void Update()
    {
        if (!InAnimationFinished)
            return;

        if (!AllowDraggingCamera)
            return;

        if (InputHandler.Instance != null)
        {
            float DeltaYInteractiontPosNormalized = 0f;
            if (InputHandler.Instance.IsMapDragging)
            {
                DeltaYInteractiontPosNormalized = InputHandler.Instance.DeltaDrag.y * PosChangeFactor;

                CurrentCamPosNormalized += DeltaYInteractiontPosNormalized;
                CurrentCamPosNormalized = Mathf.Clamp01(CurrentCamPosNormalized);
            }

            // The camera position is ThisCamStartPos minus fraction times path. Fraction 0 gives
            // CameraPositions[0] and fraction 1 gives CameraPositions[1].
            Vector3 posChangeByInteraction = CurrentCamPosNormalized * TravelTotalPath;

            Vector3 oldCamPos = this.gameObject.transform.position;
            this.gameObject.transform.position = ThisCamStartPos - posChangeByInteraction;
            // Listeners get the old position minus the new one. It is zero on frames with no drag,
            // because the position is rewritten every frame.
            Vector3 movementVector = oldCamPos - this.gameObject.transform.position;
            OnDeltaMapCamChange(movementVector);

            float xMod = 1;
            //Adjust for player
            if (GameManager.Instance != null)
            {
                // For Player2 the x part of the offset is negated before it is applied to the
                // entity cameras.
                xMod = GameManager.Instance.PlayerFaction == PlayerSlot.Player2 ? -1 : 1;
            }
            posChangeByInteraction.x *= xMod;

            // EntityCamerasForPlayers needs at least as many entries as EntityCamerasStartPos,
            // which is two.
            for (int i = 0; i < EntityCamerasStartPos.Count; i++)
            {
                EntityCamerasForPlayers[i].transform.position = EntityCamerasStartPos[i] - posChangeByInteraction;
            }
        }
    }
}
