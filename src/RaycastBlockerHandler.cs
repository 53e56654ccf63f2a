/*
 * Toggles this blocker object's own active state and sets the loading spinner object separately;
 * Hide leaves the spinner's state unchanged.
 */
using UnityEngine;

public class RaycastBlockerHandler : MonoBehaviour
{
	public GameObject LoadingSpinner;

	public void Show(bool showSpinner)
    {
		LoadingSpinner.SetActive(showSpinner);
        SetOwnVisState(true);
    }

	public void Hide()
    {
        SetOwnVisState(false);
    }
    
	public void SetShowState(bool newState, bool showSpinner)
	{
		LoadingSpinner.SetActive(showSpinner);
		SetOwnVisState(newState);
	}

	private void SetOwnVisState(bool newVisState)
    {
		gameObject.SetActive(newVisState);
    }
}
