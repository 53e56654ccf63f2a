/*
 * Steers and moves the entity each frame while the model is starting to move or moving, or always
 * for minions. It first rotates toward CurrentMoveTarget, then advances by MoveSpeed times
 * deltaTime, capped at the remaining distance. Direct heads straight at the target, Car always
 * moves along its facing, and Tank moves along its facing only within TankMoveAngleThreshold
 * degrees. Movement pauses while an entity of another player slot is inside
 * MinDistanceColliderRelay. Action-state changes switch the Move sound on or off.
 */
using UnityEngine;
using Warzone.Helper;

public class EntityViewBehaviour_Moving : EntityBehaviourBase<EntityView>
{
    public override string BehaviourId { get { return "Moving"; } }

    /// <summary>
    /// Its circle radius is set from the config's MoveMinDistance at setup.
    /// </summary>
    public Triggerable2DColliderRelay MinDistanceColliderRelay;

    public bool IsMinion;

    public enum MoveType {  Direct, Tank, Car }
    public MoveType UnitMoveType;

    public bool AnimateWheelFacing;

    /// <summary>
    /// Signed angle written by LookTowardsTarget. UpdateMoving calls that before MoveTowardsTarget,
    /// so Tank mode reads this frame's value.
    /// </summary>
    private float AngleToTarget;

    [SerializeField]
    private float RotationSpeed = 1f;

    /// <summary>
    /// Degrees, compared against the absolute value of AngleToTarget.
    /// </summary>
    public int TankMoveAngleThreshold = 35;

    protected override void Setup(EntityModel model, EntityView view)
    {
        base.Setup(model, view);
        if (MinDistanceColliderRelay != null)
        {
            MinDistanceColliderRelay.GetComponent<CircleCollider2D>().radius = Model.EntityConfig.MoveMinDistance;
        }

        Model.OnCurrentActionStateChanged += HandleActionStateChanged;
    }

    /// <summary>
    /// Moving leaves the sound as StartMoving set it. Every other state turns the Move sound off.
    /// </summary>
    private void HandleActionStateChanged(EntityActionState newActionState)
    {
        switch (newActionState)
        {
            case EntityActionState.StartMoving:
                StartMoving();
                break;
            case EntityActionState.Moving:
                break;
            default:
                HandleUnitNotMoving();
                break;
        }
    }

    private void StartMoving()
    {
        // A disabled behaviour starts nothing. BehaviourEnabled catches up if it is re-enabled
        // while the state is Moving.
        if(IsEnabled)
        {
            HandlerAsView.SetAudioActivation(SoundId.Move, true);
            PlayAnimationOnStartMoving();
        }
    }

    private void HandleUnitNotMoving()
    {
        HandlerAsView.SetAudioActivation(SoundId.Move, false);
    }

    private void PlayAnimationOnStartMoving()
    {
        
    }
    
    protected override void UpdateBehaviour()
    {
        // IsMinion makes isMoving true in any state, so minions move whenever enabled, not
        // stunned, and given a target.
        bool isMoving = Model.CurrentActionState == EntityActionState.Moving || Model.CurrentActionState == EntityActionState.StartMoving || IsMinion;
        if (!IsEnabled || !isMoving || Model.IsStunned)
        {
            return;
        }

        UpdateMoving();
    }

    private void UpdateMoving()
    {
        if(Model.IsDestroyed)
        {
            return;
        }

        LookTowardsTarget(Model.CurrentMoveTarget);
        MoveTowardsTarget();
    }

    private void MoveTowardsTarget()
    {
        if(Model.CurrentMoveTarget == null)
        {
            return;
        }
        var diffVectorFromPosToTarget = Model.CurrentMoveTarget.transform.position - Model.OwnEntity.transform.position;
        
        if(MinDistanceColliderRelay != null)
        {
            bool abortMove = false;
            // Any entity in the collider from a different player slot counts as an enemy. One is
            // enough to skip this frame's move, while rotation still ran.
            foreach(var entity in MinDistanceColliderRelay.EntitiesInCollider)
            {
                bool entityIsEnemy = entity.Model.PlayerSlotBelongingTo != Model.PlayerSlotBelongingTo;
                if (entityIsEnemy)
                {
                    abortMove = true;
                }
            }
            if(abortMove)
            {
                return;
            }
        }

        float moveSpeed = Model.MoveSpeed;
        float moveDistance = moveSpeed  * Time.deltaTime;

        // Example: speed 2 and deltaTime 0.02 give 0.04. With only 0.03 left to the target, the
        // step is 0.03, so Direct movement does not overshoot.
        var actualMoveDistance = Mathf.Min(moveDistance, diffVectorFromPosToTarget.magnitude);

        Vector3 moveDirection = diffVectorFromPosToTarget.normalized;
        if (!IsMinion)
        {
            moveDirection = moveDirection.ToVector2();
        }

        switch (UnitMoveType)
        {
            case MoveType.Direct:
                Translate(moveDirection, actualMoveDistance);
                break;
            case MoveType.Tank:
                // Outside the threshold the tank only turns this frame. Example: at 40° against a
                // threshold of 35 it turns without advancing.
                if(Mathf.Abs(AngleToTarget) <= TankMoveAngleThreshold)
                {
                    Translate(Model.OwnEntity.transform.up.ToVector2(), actualMoveDistance);
                }
                break;
            case MoveType.Car:       
                Translate(Model.OwnEntity.transform.up.ToVector2(), actualMoveDistance);
                break;
            default:
                break;
        }
    }

    private void LookTowardsTarget(GameObject target)
    {
        if (Model.CurrentMoveTarget == null)
        {
            return;
        }
        var diffVectorFromPosToLookTarget = Model.CurrentMoveTarget.transform.position - transform.position;
        var dirVectorFromPosToLookTarget = diffVectorFromPosToLookTarget.normalized;
        
        // The sign of the angle sets the turn direction. The wheel event carries the negated
        // angle.
        float angle = VectorHelper.SignedAngleBetween(dirVectorFromPosToLookTarget, transform.up);

        AngleToTarget = angle;

        if (AnimateWheelFacing)
        {
            Model.FireGenericEvent("WheelAngleChanged", -AngleToTarget);
        }

        UpdateRotation(angle);
    }

    /// <summary>
    /// Moves the entity root in world space, not this view's transform.
    /// </summary>
    public void Translate(Vector3 moveDirection, float moveDistance)
    {
        Model.OwnEntity.transform.position += moveDirection * moveDistance;
    }

    public void Translate(Vector2 moveDirection, float moveDistance)
    {
        Translate(moveDirection.ToVector3(), moveDistance);
    }
    
   
	
	public void UpdateRotation(float rotation)
	{
		// The turn per frame is proportional to the remaining angle. Example: 90° with deltaTime
		// 0.02 and RotationSpeed 1 turns 1.8°, so turning slows as the facing nears the target.
		float usedRotation = rotation * Time.deltaTime * RotationSpeed;
		Model.OwnEntity.transform.Rotate(new Vector3(0, 0, usedRotation));
	}

    protected override void OnDestroyBehaviour()
    {
        Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
    }

    protected override void BehaviourEnabled()
    {
        if(Model.CurrentActionState == EntityActionState.Moving)
        {
            StartMoving();
        }
    }

    /// <summary>
    /// Silences the Move sound whatever the current action state is.
    /// </summary>
    protected override void BehaviourDisabled()
    {
        HandlerAsView.SetAudioActivation(SoundId.Move, false);
    }
}
