/*
 * Pushes a chosen entity by adding Direction as a force to its Rigidbody2D, after first applying a
 * permanent stun stat modifier when StunOnPush is set.
 */
using UnityEngine;

public class GravitonTest : MonoBehaviour
{

    public Entity TargetEntity;
    public Vector2 Direction;

    public bool StunOnPush;


    private Rigidbody2D _targetEntitiesRigidbody;
    /// <summary>
    /// Compares the entity on the cached rigidbody's object with the current target; it is only
    /// read after the null check in the getter, so the cache is never null here.
    /// </summary>
    private bool TargetChanged { get => _targetEntitiesRigidbody.GetComponent<Entity>() != TargetEntity; }
    private Rigidbody2D TargetEntitiesRigidbody {
        get {
            // The cached rigidbody is refreshed when empty or when TargetEntity was reassigned to
            // another entity.
            if(_targetEntitiesRigidbody == null || TargetChanged) {
                _targetEntitiesRigidbody = TargetEntity.GetComponent<Rigidbody2D>();
            }

            return _targetEntitiesRigidbody;
        }

    }

    public void PushEntity() {
        if (TargetEntity == null) {
            return;
        }

        if (StunOnPush) {
            TargetEntity.Model.AddStatMod(StatModDefinition.GetPermamentModWithName("Stun", 1f, StatModInfluenceType.Additional), OriginDefinition.GetStandardUndefinedOrigin());
        }

        TargetEntitiesRigidbody.AddForce(Direction);
    }
}
