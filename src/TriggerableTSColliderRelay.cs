/*
 * Turns TrueSync's synced trigger enter, stay and exit callbacks, which pass the other GameObject,
 * into events carrying that object's TSCollider2D.
 */
using UnityEngine;
using TrueSync;
using System;

public class TriggerableTSColliderRelay : TrueSyncBehaviour {

    public event Action<TSCollider2D> OnSyncedTriggerColliderEnter = ( TSCollider2D other ) => { };
    public event Action<TSCollider2D> OnSyncedTriggerColliderStay = ( TSCollider2D other ) => { };
    public event Action<TSCollider2D> OnSyncedTriggerColliderExit = ( TSCollider2D other ) => { };

    public void OnSyncedTriggerEnter(GameObject colliderObj) {
        TSCollider2D trigger = Get2DCollider(colliderObj);
        OnSyncedTriggerColliderEnter( trigger );
    }

    public void OnSyncedTriggerStay(GameObject colliderObj) {
        TSCollider2D trigger = Get2DCollider(colliderObj);
        OnSyncedTriggerColliderStay( trigger );
    }
    public void OnSyncedTriggerExit(GameObject colliderObj) {
        TSCollider2D trigger = Get2DCollider(colliderObj);
        OnSyncedTriggerColliderExit( trigger );
    }

    /// <summary>
    /// Throws instead of returning null when the object has no TSCollider2D, so the trigger events
    /// are never raised with a null collider.
    /// </summary>
    public TSCollider2D Get2DCollider(GameObject go){
        var col = go.GetComponent<TSCollider2D>();

        if(col == null ){
            throw new Exception("TriggerableTSColliderRelay: Unable to find 2D collider hit.");
        }

        return col;
    }

}
