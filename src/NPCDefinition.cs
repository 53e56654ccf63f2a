/*
 * Holds an NPC's id, trophy count and whether it has been played.
 */
using UnityEngine;

public class NPCDefinition
{
	public string NPCId;
	public int Trophies;
	public bool Played;

	public NPCDefinition () {
		
	}
}
