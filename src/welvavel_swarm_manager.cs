/*
 * Runs a drone swarm around an enemy. Start turns the target transforms into free swarm points and
 * starts a production loop that spawns a drone for the first free point every timeBetweenSpawns
 * seconds. Once DestroyEnemy clears hasTarget, each tick instead sends one drone home to the
 * manager and frees its point. Drones can also be removed individually or at random, and each
 * removal releases the drone's swarm point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class welvavel_swarm_manager : MonoBehaviour
{
	[SerializeField] GameObject explosionPrefab;
	[SerializeField] GameObject dronePrefab;
	[SerializeField] float timeBetweenSpawns;
	[SerializeField] Transform[] tgtTransforms;
	[SerializeField] Transform enemy;
	[SerializeField] Transform swarmRoot;
	private bool hasTarget = true;
	private List<swarmPoint> swarmPointManager = new List<swarmPoint> ();
	private List<GameObject> drones = new List<GameObject> ();

	private class swarmPoint
	{
		public Transform trans;
		public bool taken;
		public swarmPoint(Transform t, bool a)
		{
			trans = t;
			taken = a;
		}
	}

	void FreeSwarmPoint(GameObject drone)
	{
		// Matches by transform reference and frees only the first point whose transform is the
		// drone's current target.
		Transform tgt = drone.GetComponent<welvavel_swarm_drone_behaviour> ().tgt;
		foreach (swarmPoint aSwarmPoint in swarmPointManager) {
			if (aSwarmPoint.trans == tgt) {
				aSwarmPoint.taken = false;
				break;
			}
		}
	}

	IEnumerator Kill(GameObject me)
	{
		yield return new WaitForSeconds (1.0f);
		Destroy (me);
	}

	IEnumerator DroneProduction()
	{
		yield return new WaitForSeconds (timeBetweenSpawns);
		SpawnDrone ();
		// Restarting itself by name keeps production going every timeBetweenSpawns seconds for as
		// long as this component runs.
		StartCoroutine ("DroneProduction");
	}

	public void SetSwarmScale(float scale)
	{
		// Values outside 0.8 to 1.2 are pinned to the nearer bound, e.g. 2 becomes 1.2.
		float s = Mathf.Clamp (scale, 0.8f, 1.2f);
		swarmRoot.transform.localScale = new Vector3 (s, s, s);
	}

	void SpawnDrone()
	{
		if (hasTarget) {
			foreach (swarmPoint aSwarmPoint in swarmPointManager) {
				// When every point is taken, no drone is spawned on this tick.
				if (!aSwarmPoint.taken) {
					aSwarmPoint.taken = true;
					GameObject theDrone = Instantiate (dronePrefab, transform.position, Quaternion.identity);
					theDrone.GetComponent<welvavel_swarm_drone_behaviour> ().theSwarm = this;
					theDrone.GetComponent<welvavel_swarm_drone_behaviour> ().tgt = aSwarmPoint.trans;
					theDrone.GetComponent<welvavel_swarm_drone_behaviour> ().enemy = enemy;
					drones.Add (theDrone);
					break;
				}
			}
		} else {
			foreach (GameObject drone in drones) {
				// Skips drones already heading home, so one new drone is recalled per tick.
				if (drone.GetComponent<welvavel_swarm_drone_behaviour> ().tgt != transform) {
					drone.GetComponent<welvavel_swarm_drone_behaviour> ().tgt = transform;
					drone.GetComponent<welvavel_swarm_drone_behaviour> ().goinghome = true;
					FreeSwarmPoint (drone);
					break;
				}
			}
		}
	}

	public void DestroyEnemy()
	{
		Transform target = enemy.root;
		Destroy (target.gameObject);
		hasTarget = false;
	}

	public void DestrySpecificDrone(GameObject theDrone)
	{
		int index = drones.IndexOf (theDrone);
		drones.Remove(drones[index]);
		FreeSwarmPoint (theDrone);
		Destroy (theDrone);
	}

	public void DestroyRandomDrone()
	{
		if (drones.Count > 0) {
			// The int overload of Random.Range excludes the upper bound, so the index is always
			// within the list.
			int index = Random.Range (0, drones.Count);
			GameObject theDrone = drones [index];
			drones.Remove (drones [index]);
			FreeSwarmPoint (theDrone);
			GameObject exp = Instantiate (explosionPrefab, theDrone.transform.position, Quaternion.identity);
			// The explosion instance is removed one second later by Kill.
			StartCoroutine ("Kill", exp);
			Destroy (theDrone);
		}
	}


	/// ///////// ///
	/// UNITY FNs ///
	/// ///////// ///


	// Use this for initialization
	void Start ()
	{
		foreach (Transform aTrans in this.tgtTransforms) {
			swarmPoint newSwarmPoint = new swarmPoint (aTrans, false);
			swarmPointManager.Add (newSwarmPoint);
		}
		StartCoroutine ("DroneProduction");
	}
	

}
