using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Adds nothing to ScreenHandlerBase.
/// </summary>
public class ReplayScreenHandler : ScreenHandlerBase
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
