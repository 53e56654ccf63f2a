/*
 * Exposes colors set in the inspector through a static instance; the first instance to run Start
 * claims it.
 */
using UnityEngine;

public class GlobalColors : MonoBehaviour {

    public static GlobalColors instance;
    
    public Color blockedColor;
    public Color[] rarityColors;
    public Color heroUnitColor;


    // Use this for initialization
    void Start () {
	    if(instance == null)
        {
            instance = this;
        }
	}
	
	
}
