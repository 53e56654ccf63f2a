/*
 * Forwards every value change of theSlider to sm.SetSwarmScale; the listener is added in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class slider : MonoBehaviour
{
	public welvavel_swarm_manager sm;
	public Slider theSlider;
	// Use this for initialization
	public void Start ()
	{
		theSlider.onValueChanged.AddListener((a) => { ValueChangeCheck(); });
	}
	
	public void ValueChangeCheck()
	{
		sm.SetSwarmScale(theSlider.value);
	}
}
