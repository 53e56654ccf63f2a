/*
 * Drives one campaign map target marker. SetActivationState shows only the GameObject mapped to
 * the requested state, and SetSelectionState toggles the selection sprite.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CampaignMapTargetElement : MonoBehaviour 
{
	public SpriteRenderer SpriteSelected;


	public enum ActivationState
	{
		CurrentTarget,
		Finished,
		Hidden
	}

	[Serializable]
	public class ActivationEffectMapping
	{
		public ActivationState ActivationState;

		public GameObject Object;
	}

	public List<ActivationEffectMapping> ActivationMapping;

	public void Initialise(missionData data)
	{
	}

	public void SetActivationState(ActivationState activationState)
	{
		// Find returns the first mapping for the state, so with duplicate entries only the first
		// one's object is shown.
		var mapping = ActivationMapping.Find(x => x.ActivationState == activationState);

		if (mapping == null)
		{
			Debug.LogError("CampaignMapTargetElement: No mapping for activation state set: " + activationState);
			return;
		}

		// Every mapped object is hidden before the chosen one is shown. A missing mapping returns
		// earlier, leaving the current visuals unchanged.
		ActivationMapping.ForEach(x => x.Object.SetActive(false));

		mapping.Object.gameObject.SetActive(true);

	}

	public void SetSelectionState(bool newState)
	{
		SpriteSelected.gameObject.SetActive(newState);
	}

}
