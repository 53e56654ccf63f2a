/*
 * Moves and rotates its object on every TrueSync synced tick, scaling Direction and rotation by
 * the synced delta time so the motion stays frame-rate independent and deterministic across peers.
 */
using TrueSync;
using UnityEngine;

public class TransformMoveTest : TrueSyncBehaviour {
    public TSVector2 Direction;
    public FP rotation;
    public override void OnSyncedStart() {
        Debug.Log("Started on " + gameObject.name);

        TSCircleCollider2D col = this.GetComponent<TSCircleCollider2D>();

        if(col != null) {
        }
    }

    public override void OnSyncedUpdate() {
        tsTransform2D.Translate(Direction * TrueSyncManager.DeltaTime);
        tsTransform2D.Rotate(rotation * TrueSyncManager.DeltaTime);
    }
}
