/*
 * Each frame, places this object at the followed object's x and y with z set to the stored height
 * plus one, and does nothing while no target is set.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

	public GameObject CurrentlyFollowingObject;
	private float TargetHeight;

	public void SetupForNewTarget(GameObject newTarget, float targetHeight){
		CurrentlyFollowingObject = newTarget;
		TargetHeight = targetHeight;
	}

	void Update () {
		if (CurrentlyFollowingObject != null){
			Vector3 newPosition = new Vector3(CurrentlyFollowingObject.transform.position.x, CurrentlyFollowingObject.transform.position.y, TargetHeight + 1);
			transform.position = newPosition;
		}
	}
}
