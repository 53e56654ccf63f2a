/*
 * Raises OnEntityEnteredArea with this element's AreaPosition whenever a collider carrying an
 * Entity enters the sibling Triggerable2DColliderRelay. The relay is looked up lazily and cached,
 * and EntitiesInArea reads the relay's own list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapAreaElement : MonoBehaviour {

	public AreaPosition AreaPosition;
	
	private Triggerable2DColliderRelay _colliderRelay;
	
	
	public event Action<Entity,AreaPosition> OnEntityEnteredArea = delegate {};
	
	
	private Triggerable2DColliderRelay ColliderRelay
	{
		get {
			if(_colliderRelay == null) {
				_colliderRelay = GetComponent<Triggerable2DColliderRelay>();
			}
			return _colliderRelay;
		}
	}
	
	
	public List<Entity> EntitiesInArea
	{
		get {
			return ColliderRelay.EntitiesInCollider;
		}
	}
	
	void Start ()
	{
		ColliderRelay.OnTrigger2DColliderEnter += HandleEntityEntered;
	}
	
	void HandleEntityEntered (Collider2D collider)
	{
		if(collider.GetComponent<Entity>() != null) {
			OnEntityEnteredArea(collider.GetComponent<Entity>(),this.AreaPosition);
		}
	}
}
