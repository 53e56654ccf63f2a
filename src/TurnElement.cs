/*
 * Spins this object around its Z axis at turnSpeed degrees per second.
 */
using UnityEngine;

public class TurnElement : MonoBehaviour 
{
	[SerializeField] private float turnSpeed = 5f;

	void Update ()
	{
		transform.Rotate(Vector3.forward * Time.deltaTime * turnSpeed);
	}

}
