using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PhysicsCastHelper
{
    /// <summary>
    /// Entities on these layer names never appear in any area query.
    /// </summary>
    static readonly List<string> IGNORED_LAYERS = new List<string> { "Interactable", "Hidden" };

    /// <summary>
    /// Gets all entities in an arbitrary area whom are on the same layer, to avoid multiple calls to this method 
    /// we call this first on a rough area and the delgate can then filter the list of items
    /// </summary>
    /// <param name="posInWorldSpace"></param>
    /// <param name="radius"></param>
    /// <param name="playerSlot"></param>
    public static List<Entity> GetEnemyEntitiesForPlayerInCircularArea(Vector3 posInWorldSpace, float radius, PlayerSlot playerSlot)
    {
        List<Entity> circularCast = GetEntitesInCircularArea(posInWorldSpace, radius);
        // Keeps every entity whose owner slot is different from playerSlot.
        List<Entity> results = circularCast.FindAll(x => x.Model.PlayerSlotBelongingTo != playerSlot);
        return results;
    }

    /// <summary>
    /// Gets all entities in an arbitrary area, Entity script wont be null.
    /// </summary>
    /// <param name="posInWorldSpace"></param>
    /// <param name="radius"></param>
    public static List<Entity> GetEntitesInCircularArea(Vector3 posInWorldSpace, float radius)
    {
        List<Entity> results = new List<Entity>();

        RaycastHit2D[] circularCast = Physics2D.CircleCastAll(posInWorldSpace, radius, Vector3.forward);

        foreach (var result in circularCast)
        {
            // Only colliders on the same GameObject as an Entity count. Colliders on children
            // without their own Entity are skipped.
            Entity hitEntity = result.collider.gameObject.GetComponent<Entity>();
            if (hitEntity != null)
            {
                var layer = LayerMask.LayerToName(hitEntity.gameObject.layer);

                // test for ignored layers that we dont care about
                bool isHittingAnIgnoredLayer = IGNORED_LAYERS.Contains(layer);

                if (isHittingAnIgnoredLayer)
                    continue;

                // Ghost entities are left out of every result.
                bool isGhost = hitEntity.Model.IsGhost;

                // filter some objects out that dont matter
                if (isGhost)
                    continue;

                // Add entites that have an Entity componentp
                bool isBeingHeld = hitEntity.Model.CurrentActionState == EntityActionState.HeldByPlayer;

                // Entities currently held by a player are excluded.
                bool shouldBeIncluded = !isBeingHeld;

                if (shouldBeIncluded)
                {
                    results.Add(hitEntity);
                }
            }
        }
        return results;
    }

}
