/*
 * Unity component whose Start and Update methods are empty, so it does no work per frame.
 */
using UnityEngine;

public class MinionBehaviourTree : MonoBehaviour
{
	void Start () {
		
	}
	
	void Update () {
		
	}
}
