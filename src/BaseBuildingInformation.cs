using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the AI knows of one of its base buildings and of the enemy units around it.
/// </summary>
public class BaseBuildingInformation
{
    public UnitInformation UnitInformation { get; private set; }

    /// <summary>
    /// The enemy units whose aggro target is this building.
    /// </summary>
    public UnitGroupInformation EnemyUnitsTargettingThisBaseBuilding { get; private set; }

    /// <summary>
    /// The enemy unit (not a base building) nearest to this building, or null if there is none.
    /// </summary>
    public UnitInformation NearestEnemyUnit { get; private set; }

    public float RemainingHealth { get { return UnitInformation.RemainingHealth; } }

    public BaseBuildingInformation(Entity baseBuilding, Player enemy)
    {
        UnitInformation = new UnitInformation(baseBuilding);

        List<Entity> targetting = new List<Entity>();
        Entity nearest = null;
        float nearestDistance = float.MaxValue;
        Vector3 buildingPos = baseBuilding.transform.position;

        foreach (Entity enemyEntity in enemy.OwnedEntities)
        {
            if (enemyEntity == null || enemy.BaseEntitites.Contains(enemyEntity))
            {
                continue;
            }

            if (enemyEntity.Model.CurrentAggroTarget == baseBuilding)
            {
                targetting.Add(enemyEntity);
            }

            float distance = Vector3.Distance(buildingPos, enemyEntity.transform.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = enemyEntity;
            }
        }

        EnemyUnitsTargettingThisBaseBuilding = new UnitGroupInformation(targetting);
        NearestEnemyUnit = nearest != null ? new UnitInformation(nearest) : null;
    }
}
