/*
 * Keeps an entity's state in step across Photon clients. The master client decides aggro and
 * attack targets, conquer status and the last damaging player, and broadcasts them as RPCs that
 * other clients apply to the EntityModel; health can be sent from any client. Each Send/Sync
 * method takes the RPC path in multiplayer and writes the model directly in single player. Update
 * drives a periodic sync from the master every SyncWindow seconds, ending each round with a
 * lifeline RPC. Non-master clients count the time since the last lifeline and kill the entity once
 * it runs past LifeLineWindow, except while a player holds it.
 */
using UnityEngine;
using System;

public class Entity : Photon.PunBehaviour {
    [System.NonSerialized]
    public string EntityId;

    public EntityModel Model;
    public EntityController Controller;
    public EntityView View;
    
    /// <summary>
    /// Seconds gathered toward the next master sync; reduced by SyncWindow rather than reset, so
    /// leftover frame time carries over into the next round.
    /// </summary>
    private float CurrentSyncTime = 0;
    /// <summary>
    /// Seconds since the last lifeline on a non-master client; RPCSendLifeLine sets it back to
    /// zero.
    /// </summary>
    private float TimeSinceLastLifeLine = 0;
    
    /// <summary>
    /// Master sync period in seconds: at 0.25 the attack targets and the lifeline go out about four
    /// times a second.
    /// </summary>
    private float SyncWindow = .25f;
    /// <summary>
    /// Seconds without a lifeline before a non-master client kills the entity locally; at a 0.25 s
    /// sync period that is about 80 missed rounds.
    /// </summary>
    private float LifeLineWindow = 20;
    
    public void AssignID() {
        PhotonViewIdGenerator.AssignIdToEntity(this);
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {}
    
    public void Update() {
        UpdateSync();
    }
    
    public void UpdateSync() {
        // make sure to remove self, if last lifeline is too old
        if(GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient) {
            // Held entities don't count down, because the master skips syncing them and so sends
            // no lifelines while they are held.
            if(Model.CurrentActionState != EntityActionState.HeldByPlayer) {
                TimeSinceLastLifeLine += Time.deltaTime;
                if(TimeSinceLastLifeLine >= LifeLineWindow) {
                    Model.Kill();
                }
            }
        }

        // Only the master client in multiplayer runs the rest; single player has nothing to sync.
        if(GameManager.IsSinglePlayer || !PhotonNetwork.isMasterClient) { return; }
        
        if(Model.CurrentActionState == EntityActionState.HeldByPlayer ||
            Model.IsGhost) { return; }
        
        CurrentSyncTime += Time.deltaTime;
        if(CurrentSyncTime < SyncWindow) { return; }
        // Example: with 0.3 s gathered, 0.05 s remains, so the next round fires after about 0.2 s
        // more.
        CurrentSyncTime -= SyncWindow;
        
        foreach(AttackHandler attackHandler in Model.AttackHandlers) {
            // Receivers look the handler up by this position in their own AttackHandlers list, so
            // the lists must be in the same order on every client.
            int handlerIndex = Model.AttackHandlers.IndexOf(attackHandler);
            // -1 marks no target.
            int targetViewId = -1;
            if(attackHandler.CurrentAttackTarget != null) {
                targetViewId = attackHandler.CurrentAttackTarget.photonView.viewID;
            }
            
            // Without a PhotonView the entity can't be synced, so a non-ghost entity is removed
            // and the round ends without sending a lifeline.
            if(this.photonView == null) {
                if(this != null && !Model.IsGhost) {
                    Model.Remove();
                }
                return;
            }

            this.photonView.RPC("RPCSyncAttackHandlerTarget", PhotonTargets.All, new object[] { handlerIndex, targetViewId });
        }
        
        // Sent after the targets so receivers reset their lifeline timer; PhotonTargets.All also
        // runs it on the master.
        this.photonView.RPC("RPCSendLifeLine", PhotonTargets.All, new object[] { });
    }
    
    [PunRPC]
    public void RPCSendLifeLine() {
        TimeSinceLastLifeLine = 0;
    }
    
    public void SyncAttackHandlerTarget(AttackHandler handler, Entity targetEntity) {
        // Unity's == reports a destroyed component as null, so calls that arrive after destruction
        // return early.
        if(this == null) { return; }
        
        // Only the master broadcasts target changes; on other clients this call does nothing and
        // the target arrives through RPCSyncAttackHandlerTarget instead.
        if(PhotonNetwork.isMasterClient) {
            if(Model.CurrentActionState == EntityActionState.HeldByPlayer) { return; }
            int handlerIndex = Model.AttackHandlers.IndexOf(handler);
            int targetViewId = -1;
            if(targetEntity != null) {
                targetViewId = targetEntity.photonView.viewID;
            }
            
            this.photonView.RPC("RPCSyncAttackHandlerTarget", PhotonTargets.All, new object[] { handlerIndex, targetViewId });
        }
    }
    
    [PunRPC]
    public void RPCSyncAttackHandlerTarget(int handlerIndex, int targetViewId) {
        // The master already holds the target it sent. The index is bounds-checked because it
        // comes over the network.
        if(PhotonNetwork.isMasterClient) { return; }
        if(Model.AttackHandlers == null || handlerIndex < 0 || handlerIndex >= Model.AttackHandlers.Count) { return; }
        AttackHandler handler = Model.AttackHandlers[handlerIndex];
        Entity targetEntity = Level.Instance.GetEntityWithPhotonId(targetViewId);
        handler.SyncCurrentTarget(targetEntity);
    }
    
    public void SyncAggroTarget(Entity targetEntity) {
        if(this == null) { return; }
        
        if(PhotonNetwork.isMasterClient) {
            if(Model.CurrentActionState == EntityActionState.HeldByPlayer) { return; }
            
            int targetViewId = -1;
            if(targetEntity != null) {
                targetViewId = targetEntity.photonView.viewID;
            }
            
            if(this.photonView == null) {
                if(this != null && !Model.IsGhost) {
                    Model.Remove();
                }
                return;
            }
            
            this.photonView.RPC("RPCSyncAggroTarget", PhotonTargets.All, new object[] { targetViewId });
        }
    }
    
    [PunRPC]
    public void RPCSyncAggroTarget(int targetViewid) {
        // The master ignores its own broadcast; clients resolve the view id to an entity and store
        // it as the aggro target.
        if(PhotonNetwork.isMasterClient) { return; }
        Entity targetEntity = Level.Instance.GetEntityWithPhotonId(targetViewid);
        Model.CurrentAggroTarget = targetEntity;
    }
    
    public void SendPlayerDealingDamage(PlayerSlot slotDealingDamage) {
        if(this == null) { return; }
        
        if(GameManager.IsMultiplayer) {
            // In multiplayer only the master broadcasts the damaging player; calls on other
            // clients are dropped.
            if(PhotonNetwork.isMasterClient) {
                this.photonView.RPC("RPCSyncLastPlayerDealingDamage", PhotonTargets.All, new object[] { slotDealingDamage });
            }
        } else {
            Model.LastPlayerDealingDamage = slotDealingDamage;
        }
    }
    
    [PunRPC]
    public void RPCSyncLastPlayerDealingDamage(PlayerSlot slotDealingDmg) {
        Model.LastPlayerDealingDamage = slotDealingDmg;
    }
    
    public void SendSetHealth(float value, bool selfDamage) {
        if(this == null) { return; }
        
        if(GameManager.IsMultiplayer) {
            if(this.photonView == null) {
                if(this != null && !Model.IsGhost) {
                    Model.Remove();
                }
                return;
            }
            
            
            // PhotonTargets.All runs RPCSetHealth on the sender too, so every client, this one
            // included, applies the value through Model.SyncSetHealth.
            this.photonView.RPC("RPCSetHealth", PhotonTargets.All, new object[] { value, selfDamage });
        } else {
            Model.SyncSetHealth(value, selfDamage);
        }
    }
    
    [PunRPC]
    public void RPCSetHealth(float value, bool selfDamage) {
        Model.SyncSetHealth(value, selfDamage);
    }
    
    public void SyncSetConquerStatus(float newValue) {
        if(this == null) { return; }
        
        if(GameManager.IsMultiplayer) {
            if(this.photonView == null) {
                if(this != null && !Model.IsGhost) {
                    Model.Remove();
                }
                return;
            }
            this.photonView.RPC("RPCSetConquerStatus", PhotonTargets.All, new object[] { newValue });
        } else {
            Model.SyncedSetConquerStatus(newValue);
        }
    }
    
    [PunRPC]
    public void RPCSetConquerStatus(float syncedValue) {
        // conquer status: Positive -> local player, negative -> enemy
        
        float valueForLocalPlayer = syncedValue;
        // The synced value is relative to the master. The master keeps it and other clients flip
        // the sign, so positive still means the local player. Example: the master sends 0.4 and a
        // client applies -0.4.
        if(!PhotonNetwork.isMasterClient) {
            valueForLocalPlayer = -syncedValue;
        }
        
        Model.SyncedSetConquerStatus(valueForLocalPlayer);
    }
}
