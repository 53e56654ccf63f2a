/*
 * Relays this object's 2D trigger and collision callbacks as C# events and keeps
 * EntitiesInCollider, the Entity objects that entered the trigger and passed the optional filter.
 * Each tracked entity's Model.OnDestroyed is subscribed on add, so entries leave the list on
 * trigger exit or destruction. OnDestroy unsubscribes the remaining ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//Hilfsklasse, um Collider2D Triggerereignisse per Event abzuhandeln, statt eigene Klasse dafür zu erstellen.
public class Triggerable2DColliderRelay : MonoBehaviour {
    public Collider2D Collider;
    /// <summary>
    /// When null, every entering Entity is tracked; otherwise only those for which it returns true.
    /// </summary>
    public EntityAllowdToTrackDelegate EntityTrackingTestDelegate;
	public List<Entity> EntitiesInCollider; 
    
		public delegate bool EntityAllowdToTrackDelegate(Entity entity); 


    #region Triggerable event
    /// <summary>
    /// Empty default lambdas let the callbacks raise these events without null checks.
    /// </summary>
    public event Action<Collider2D> OnTrigger2DColliderEnter = ( Collider2D other ) => { };
    public event Action<Collider2D> OnTrigger2DColliderStay = ( Collider2D other ) => { };
    public event Action<Collider2D> OnTrigger2DColliderExit = ( Collider2D other ) => { };
    #endregion

    public event Action<Collider2D> OnCollided2D = ( Collider2D other ) => { };

    public event Action OnEntityListChanged = () => { };
    public event Action<Entity> OnEntityAddedToTrackList = (newEntity) => { };
    public event Action<Entity> OnEntityRemovedFromTrackList = (removedEntity) => { };

    private void Awake() {
        Collider = GetComponent<Collider2D>();
    }


    private void OnTriggerEnter2D( Collider2D collider ) {

        Entity colEntity = collider.GetComponent<Entity>();
        if(colEntity != null) {
            bool addEntityToTrackList = true;
            if(EntityTrackingTestDelegate != null) {
                addEntityToTrackList = EntityTrackingTestDelegate(colEntity);
            }

            if(addEntityToTrackList) {
                AddEntityToList(colEntity);
            }

        }

        // Raised for every entering collider, whether or not it carries an Entity or passed the
        // filter.
        OnTrigger2DColliderEnter( collider );
    }

    /// <summary>
    /// List.Add and += do not check for duplicates, so each call adds one entry and one
    /// subscription.
    /// </summary>
    private void AddEntityToList(Entity foundEntity) {
                EntitiesInCollider.Add(foundEntity);
                foundEntity.Model.OnDestroyed += RemoveEntityFromList;
                OnEntityAddedToTrackList(foundEntity);
                OnEntityListChanged();
    }

    private void RemoveEntityFromList(Entity entity) {
                entity.Model.OnDestroyed -= RemoveEntityFromList;
                EntitiesInCollider.Remove(entity);
                OnEntityRemovedFromTrackList(entity);
                OnEntityListChanged();
    }

    private void OnTriggerExit2D( Collider2D collider ) {

        Entity foundEntity = collider.GetComponent<Entity>();
        if(foundEntity != null) {
                // Runs for any Entity that leaves. List.Remove drops only its first matching
                // entry, and removing a handler that is not subscribed has no effect.
                RemoveEntityFromList(foundEntity);
        }
        OnTrigger2DColliderExit( collider );
    }

    private void OnCollisionEnter2D( Collision2D collision ) {
        OnCollided2D( collision.collider );
    }

    private void OnDestroy()
	{
		
        foreach (var foundEntity in EntitiesInCollider)
        {

			// Unsubscribes so that models destroyed later no longer call back into this relay.
			foundEntity.Model.OnDestroyed -= RemoveEntityFromList;

		}

        

	}

}
