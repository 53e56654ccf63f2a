/*
 * Pairs a display name with a Sprite icon; both start null.
 */
using UnityEngine;

public class RewardUIConfig
{
	public string name;
	public Sprite icon;

	public RewardUIConfig ()
	{
	}
}
