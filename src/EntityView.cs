/*
 * Presents an EntityModel in the scene. Initialize passes the model and this view to
 * SetupBehaviours, sets the fly sounds by ghost state, and subscribes to the model's drop, remove
 * and damage-over-time events. Each of those events spawns an effect prefab, chosen by effect id
 * and by the owner's player slot, at the entity's body or root. Each frame, while the player holds
 * the entity, it follows the drop handle plus its formation offset, and then the attached
 * behaviours update. Model must be assigned before Initialize runs, and OnDestroy removes the same
 * three handlers.
 */
using UnityEngine;
using Warzone.Helper;
using System.Collections.Generic;
using System;
using TrueSync;


/// <summary>
/// Several entries may share an Id. PlacePrefabAtPosition uses the first entry with that Id whose
/// TargetPlayers contains the owner's slot.
/// </summary>
[Serializable]
public class PrefabMapping
{
    public PrefabId Id;
    public GameObject Prefab;
    public List<PlayerSlot> TargetPlayers;
    public bool OrientateWithBody;
}

public class EntityView : ModularBehaviour<EntityView>
{

    /// <summary>
    /// Read from Model on every access, so it needs Model to be non-null.
    /// </summary>
    private PlayerSlot PlayerSlot { get { return Model.PlayerSlotBelongingTo; } }

    private const string LOG_TAG = "EntityView";
	
	public EntityModel Model;

    public List<AudioSourceMapping> AudioSourcesMapping;

    public List<PrefabMapping> PrefabMapping;

    public Vector2 FormationPos;

    /// <summary>
    /// Setup runs before the event hookup. Call this once after Model is set: a second call would
    /// add each handler again.
    /// </summary>
    public void Initialize()
    {
        Setup();
        ConnectEvents();
    }

    

    private void ConnectEvents()
    {
        Model.OnEntityDropped += HandleEntityDropped;
        Model.OnRemove += HandleEntityDestroyed;
        Model.OnDoTTicked += HandleDoTTicked;
    }

    /// <summary>
    /// The damage value and origin are ignored. Every tick spawns the DoT effect at the body, or at
    /// the root if there is no body.
    /// </summary>
    private void HandleDoTTicked(WeaponEffect ignoredDamage, OriginDefinition origin)
    {
        PlacePrefabAtEntitiesPosition(PrefabId.DoTEffect, true);
    }

    private void Setup()
    {
        SetupBehaviours(Model, this);

        // FindAll returns a possibly empty list. Ghost entities get their fly audio sources
        // disabled, and real ones get them enabled.
        var flySounds = AudioSourcesMapping.FindAll(x => x.Id == SoundId.Fly);
        if(flySounds != null)
        {
            var playFlySound = !Model.IsGhost;
            flySounds.ForEach(x => x.AudioSource.enabled = playFlySound);
        }
    }

    
    public void Start()
    {
		
	}
	
	
	public void Update()
    {
        UpdateView();
	}

    /// <summary>
    /// The held position is written before UpdateBehaviours, so behaviours see this frame's
    /// position.
    /// </summary>
    private void UpdateView()
    {
        if(Model.CurrentActionState == EntityActionState.HeldByPlayer)
        {
            UpdateHeldPosition();
        }

        UpdateBehaviours();
    }

    /// <summary>
    /// The ruin is placed at this view's transform, not at the body. It spawns even when
    /// MinionGoHome suppresses the death effect.
    /// </summary>
    private void HandleEntityDestroyed(Entity ourEntity)
    {
        ShowDeathAnimation();
        if(Model.RuinGO != null)
        {
            Instantiate(Model.RuinGO, transform.position, transform.rotation);
        }
        
    }

    

    

    private void HandleEntityDropped()
    {
        ShowSpawnAnimation();
    }

    

    

    

    /// <summary>
    /// Vector2 plus Vector2 is widened to Vector3 with z = 0. Example: handle at (3,1) with
    /// FormationPos (-0.5,0.5) puts the entity at (2.5,1.5,0).
    /// </summary>
    public void UpdateHeldPosition()
    {
        Vector2 dropPos = InputHandler.Instance.UnitDropHandle.transform.position.ToVector2();
        Vector3 newEntityPos = (dropPos + FormationPos);
        Model.OwnEntity.transform.position = newEntityPos;
    }

    /// <summary>
    /// Only zones whose PlayersAllowedToDrop contains this slot count. A point inside a zone has
    /// distance 0, and the strict &lt; keeps the first such zone. If no zone qualifies, it returns
    /// Vector3.zero. Example: pos (5,0,0) with bounds spanning x 0..3 gives (3,0,0) at distance 2.
    /// </summary>
    private Vector3 GetClosestPosInAllowedDropZones(Vector3 pos)
    {
        var allowedDropZones = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(Model.PlayerSlotBelongingTo));
        Vector3 closestPos = Vector3.zero;
        float closestDistance = float.PositiveInfinity;
        for (int i = 0; i < allowedDropZones.Count; i++)
        {
            var zone = allowedDropZones[i];
            Vector3 zonePos = zone.Collider.bounds.ClosestPoint(pos);
            if(zone.Collider.bounds.Contains(pos))
            {
                zonePos = pos;
            }
            Vector3 zoneDiff = zonePos - pos;
            float distance = zoneDiff.magnitude;
            if(distance < closestDistance)
            {
                closestPos = zonePos;
                closestDistance = distance;
            }
        }
        return closestPos;
    }

    /// <summary>
    /// Tests the collider's axis-aligned bounds, not its exact shape. With no allowed zones it
    /// returns false.
    /// </summary>
    private bool AllowedToDropPos(Vector3 pos)
    {
        var allowedDropZones = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(Model.PlayerSlotBelongingTo));
        foreach(var zone in allowedDropZones)
        {
            if(zone.Collider.bounds.Contains(pos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A minion going home disappears without the death effect.
    /// </summary>
    public void ShowDeathAnimation()
    {
        if(Model.MinionGoHome)
        {
            return;
        }
        PlacePrefabAtEntitiesPosition(PrefabId.DeathEffect, true);
    }

    public void ShowSpawnAnimation()
    {
        PlacePrefabAtEntitiesPosition(PrefabId.SpawnEffect, true);
    }

    /// <summary>
    /// Every call in this class passes spawnOnBody true, so the body's position is used whenever
    /// Body exists.
    /// </summary>
    private void PlacePrefabAtEntitiesPosition(PrefabId prefabId, bool spawnOnBody = false)
    {
        Vector3 posToPlace = Model.OwnEntity.transform.position;
        if(spawnOnBody && Model.Body != null)
        {
            posToPlace = Model.Body.transform.position;
        }
        PlacePrefabAtPosition(prefabId, posToPlace);
    }
   
    /// <summary>
    /// A missing id and a missing player entry are each logged as a warning, and nothing spawns.
    /// The instance is unparented and placed at pos. With OrientateWithBody, the entity's rotation
    /// is composed onto the prefab's own rotation.
    /// </summary>
    private void PlacePrefabAtPosition(PrefabId prefabId, Vector3 pos)
    {
        var mapping = PrefabMapping.FindAll(x => x.Id == prefabId);
        if (mapping == null || mapping.Count <= 0)
        {
            Debug.LogWarning("EntityView: Couldn't find prefab-mapping for id: " + prefabId + " for entityId " + Model.OwnEntity.EntityId);
            return;
        }
        var prefabEntry = mapping.Find(x => x.TargetPlayers.Contains(Model.PlayerSlotBelongingTo));
        if(prefabEntry == null)
        {
            Debug.LogWarning("No mapping defined for id " + prefabId + " for player " + Model.PlayerSlotBelongingTo);
            return;
        }
        GameObject placedPrefab = Instantiate(prefabEntry.Prefab);
        placedPrefab.transform.parent = null;
        placedPrefab.transform.position = pos;
        if(prefabEntry.OrientateWithBody)
        {
            placedPrefab.transform.rotation *= Model.OwnEntity.transform.rotation;
        }
    }
    
    /// <summary>
    /// Only the first source with the id changes. An unknown id is ignored without a log.
    /// </summary>
    public void SetAudioActivation(SoundId audioId, bool newActivationState)
    {
        var mapping = AudioSourcesMapping.Find(x => x.Id == audioId);
        if(mapping == null)
        {
            return;
        }
        mapping.AudioSource.enabled = newActivationState;
    }

    public void SetFormationPos(Vector2 formationPos)
    {
        FormationPos = formationPos;
    }

    /// <summary>
    /// Mirrors ConnectEvents so the model no longer calls into a destroyed view.
    /// </summary>
    public void OnDestroy()
    {
        Model.OnEntityDropped -= HandleEntityDropped;
        Model.OnRemove -= HandleEntityDestroyed;
        Model.OnDoTTicked -= HandleDoTTicked;
    }

}
