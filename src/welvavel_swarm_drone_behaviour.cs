/*
 * Moves the drone toward tgt at speed units per second while it faces enemy; once going home and
 * within 0.01 of tgt, it asks theSwarm to remove it.
 */
using UnityEngine;

public class welvavel_swarm_drone_behaviour : MonoBehaviour
{

	public float speed;
	public Transform tgt;
	public Transform enemy;
	public bool goinghome;
	public welvavel_swarm_manager theSwarm;
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, tgt.position, speed * Time.deltaTime);
		transform.LookAt (enemy);
		if (goinghome && (Vector3.Distance(tgt.position, transform.position) < 0.01f))
		{
			theSwarm.DestrySpecificDrone(gameObject);
		}
	}
}
