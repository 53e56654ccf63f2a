using UnityEngine;

public class SpawnPositionInfo : MonoBehaviour
{
	public Lane lane;                               // the lane in one of these (top or bottom)
	/// <summary>
	/// Identifies which spawn slot this position represents.
	/// </summary>
	public UnitSpawnType type;                      // dimension, three positions per dimension

	public Dropzone dropzone;

	public Entity lastSpawnedBuildingEntity;        // null if the building of this spawn has been destroyed
	/// <summary>
	/// A new building can spawn here only once the previous one is gone.
	/// </summary>
	public bool readyToSpawn { get { return lastSpawnedBuildingEntity == null; } }
}
