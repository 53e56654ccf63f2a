/*
 * Forwards this object's 3D trigger enter, stay and exit callbacks as C# events, so other
 * components can react without a trigger script of their own.
 */
using UnityEngine;
using System;

public class TriggerableColliderRelay : MonoBehaviour {
    #region Events triggerable
    /// <summary>
    /// Empty default handlers let the callbacks raise the events without null checks.
    /// </summary>
    public event Action<Collider> OnTriggerColliderEnter = ( Collider other ) => { };
    public event Action<Collider> OnTriggerColliderStay = ( Collider other ) => { };
    public event Action<Collider> OnTriggerColliderExit = ( Collider other ) => { };
    #endregion

    private void OnTriggerEnter( Collider collider ) {
        OnTriggerColliderEnter( collider );
    }

    private void OnTriggerStay( Collider collider ) {
        OnTriggerColliderStay( collider );
    }

    private void OnTriggerExit( Collider collider ) {
        OnTriggerColliderExit( collider );
    }


}
