/*
 * Gathers the area components under this object, forwards each area's entry event through one
 * shared event, and answers which entities are in which areas, treating area positions as bit
 * flags that can be combined.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the map areas set up in the level.
/// </summary>
public class MapAreaHandler : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty delegate so Invoke works even when nothing has subscribed.
    /// </summary>
    public event System.Action<Entity, AreaPosition> OnEntityEnteredArea = delegate {};

    public static MapAreaHandler Instance;

    private List<MapAreaElement> AreaElements; //! All the map areas handled here.

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        MapAreaElement[] childAreaElements = GetComponentsInChildren<MapAreaElement>();
        AreaElements = new List<MapAreaElement>(childAreaElements);
        foreach(MapAreaElement area in AreaElements)
        {
            area.OnEntityEnteredArea += HandleEntityEnteredArea;
        }
    }

    private void HandleEntityEnteredArea(Entity entity, AreaPosition pos)
    {
        OnEntityEnteredArea.Invoke(entity, pos);
    }

    public bool EntityIsInArea(Entity entity, AreaPosition pos)
    {
        // Compares with ==, so pos must equal one area's whole flag value exactly.
        MapAreaElement area = AreaElements.Find(x => x.AreaPosition == pos);
        return area.EntitiesInArea.Contains(entity);
    }

    public AreaPosition GetAreaPositionOfEntity(Entity entity)
    {
        // An entity inside areas A and B yields A | B; an entity inside no area yields None.
        List<MapAreaElement> areasContainingEntity = AreaElements.FindAll(x => x.EntitiesInArea.Contains(entity));
        var areaPos = AreaPosition.None;
        foreach(MapAreaElement areaElement in areasContainingEntity)
        {
            areaPos = areaPos | areaElement.AreaPosition;
        }
        return areaPos;
    }

    public List<Entity> GetEntitiesInAreaPos(AreaPosition pos)
    {
        // Any shared bit counts as a match, so an entity standing in two matching areas is added
        // twice.
        List<MapAreaElement> areasMatching = AreaElements.FindAll(x => (x.AreaPosition & pos) != 0);
        List<Entity> entities = new List<Entity>();
        foreach(MapAreaElement area in areasMatching)
        {
            area.EntitiesInArea.ForEach( x => entities.Add(x) );
        }
        return entities;
    }
}
