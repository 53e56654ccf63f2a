using UnityEngine;
 
public class Waypoint : MonoBehaviour
{
	/// <summary>
	/// Every waypoint will deactivate forkpoints added as children.
	/// Forkpoints should be automatically guided into and out of.
	/// </summary>
	void Start ()
	{
		// Only direct children are deactivated. Deeper descendants are switched off along with
		// their parent.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive (false);
		}
	}
}
