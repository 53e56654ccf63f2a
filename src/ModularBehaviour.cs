/*
 * Base for a Photon PunBehaviour that collects every EntityBehaviourBase<T> component on its
 * GameObject, initializes and enables them, and groups them by BehaviourId so several components
 * can share one id. Callers then enable, disable, look up or update behaviours by id.
 * SetupBehaviours must run first, because the lookups and DeactivateAllBehaviours rely on the
 * dictionary it creates; UpdateBehaviours just returns until that dictionary exists.
 */
using UnityEngine;
using Photon;
using System.Collections.Generic;

public class ModularBehaviour<T> : PunBehaviour where T : PunBehaviour
{
	#region fields

	private string LOG_TAG = "ModularBehaviour" + typeof(T).ToString ();

	Dictionary<string, List<IEntityBehaviour<T>>> BehavioursPerId;
	#endregion

	#region methods

	protected virtual void SetupBehaviours (EntityModel model, T handler) {
		EntityBehaviourBase <T>[] behaviours = gameObject.GetComponents <EntityBehaviourBase<T>> ();

		BehavioursPerId = new Dictionary<string, List<IEntityBehaviour<T>>>();

		foreach (var behaviour in behaviours) {
			IEntityBehaviour<T> entityBehaviour = behaviour;

			// Each behaviour is initialized with the model and handler before it is registered and
			// enabled.
			entityBehaviour.Initialize (model, handler);
			AddBehaviour (behaviour);
			entityBehaviour.SetEnabled (true);
		}
	}

	void AddBehaviour (IEntityBehaviour<T> behaviour) {
		if (!BehavioursPerId.ContainsKey (behaviour.BehaviourId)) {
			BehavioursPerId[behaviour.BehaviourId] = new List<IEntityBehaviour<T>> ();
		}

		BehavioursPerId[behaviour.BehaviourId].Add (behaviour);
	}

	/// <summary>
	/// An id with no behaviours is logged as an error and changes nothing.
	/// </summary>
	public void SetBehaviourActivation (string behaviourId, bool newActivationState) {
		List<IEntityBehaviour<T>> behavioursWithId = GetAllBehaviourById (behaviourId);

		if (behavioursWithId == null || behavioursWithId.Count == 0) {
			Debug.LogError(LOG_TAG + ": Failed setting EntityBehaviour-activation for id: " + behaviourId + ". Id could not be found.");
			return;
		}

		foreach (var behaviour in behavioursWithId) {
			behaviour.SetEnabled (newActivationState);
		}
	}

	public IEntityBehaviour<T> GetSingleBehaviourById(string id) {
		// Returns the first behaviour registered under the id, in GetComponents order.
		return BehavioursPerId.GetValueOrNull(id)[0];
	}

	public List<IEntityBehaviour<T>> GetAllBehaviourById(string id) {
		return BehavioursPerId.GetValueOrNull(id);
	}

	public bool HasBehaviour(string id) {
		return BehavioursPerId.ContainsKey(id);
	}

	public void UpdateBehaviours () {
		if (BehavioursPerId == null) {
			return;
		}
		foreach (var allBehavioursWithSameGameId in BehavioursPerId.Values) {
			// Updates run group by group in dictionary order, then in registration order within
			// each group.
			allBehavioursWithSameGameId.ForEach (x => x.HandleUpdate());
		}
	}

	public void DeactivateAllBehaviours () {
		foreach (var allBehavioursWithSameGameId in BehavioursPerId.Values) {
			allBehavioursWithSameGameId.ForEach (x => x.SetEnabled(false));
		}
	}
	#endregion
}
