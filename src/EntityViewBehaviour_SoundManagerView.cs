/*
 * Plays a list of AudioSources for an entity view, either on a timeline or on named model events.
 * In timeline mode a Stopwatch is started for the longest PlayTime and advanced on each update,
 * and every element plays once its PlayTime is reached. In event mode every element listens to the
 * model's generic events and plays when its event name arrives. Each element unsubscribes itself
 * right before playing, so it plays once per setup; on destroy, any handlers still attached are
 * removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Warzone.System;

public class EntityViewBehaviour_SoundManagerView : EntityBehaviourBase<EntityView>
{
	#region Classes

	public enum PlayType {Timeline, Event}

	[Serializable]
	public class AudioElement
	{
		#region fields
		public AudioSource Sfx;
		public string LinkedEventName;
		public float PlayTime;

		/// <summary>
		/// Assigned by Setup; the play handlers reach TimeLineWatch or Model through it, so Setup
		/// must run before they are subscribed.
		/// </summary>
		EntityViewBehaviour_SoundManagerView SoundManager;
		#endregion

		#region methods

		public void Setup(EntityViewBehaviour_SoundManagerView manager) {
			SoundManager = manager;
		}
		public void PlaySoundEffectIfTimeReached(float updatedRunningTime) {
			// The check uses >=, so a PlayTime of 0 plays on the first time update.
			if (updatedRunningTime >= PlayTime) {
				SoundManager.TimeLineWatch.OnRunningTimeUpdated -= PlaySoundEffectIfTimeReached;
				Sfx.Play();
			}
		}
		public void PlaySoundEffectIfEventCalled(string eventName, object ignoredValue) {
			if (eventName == LinkedEventName) {
				SoundManager.Model.OnGenericEvent -= PlaySoundEffectIfEventCalled;
				Sfx.Play();
			}
		}
		#endregion
	}

	#endregion

	#region fields
	public PlayType Type;
	public List<AudioElement> SfxElememts;

	public Stopwatch TimeLineWatch {get; private set;}

	public override string BehaviourId { get { return "SoundManagerView"; } }

	/// <summary>
	/// Tracks the largest PlayTime; it starts at 0, so an empty list starts the watch with length
	/// 0.
	/// </summary>
	float TimeLineLength;
	#endregion

	#region methods

	protected override void Setup(EntityModel model, EntityView behaviourHandler) {
		base.Setup(model, behaviourHandler);

		switch (Type) {
		case PlayType.Timeline:
			SetupForTimeLine();
			break;
		case PlayType.Event:
			SetupForEvents();
			break;
		}
	}
	private void SetupForTimeLine() {
		TimeLineWatch = new Stopwatch();

		foreach (AudioElement element in SfxElememts) {
			if (element.PlayTime > TimeLineLength) {
				TimeLineLength = element.PlayTime;
			}
			element.Setup(this);
			TimeLineWatch.OnRunningTimeUpdated += element.PlaySoundEffectIfTimeReached;
		}

		TimeLineWatch.Start(TimeLineLength);
	}
	private void SetupForEvents() {
		foreach (AudioElement element in SfxElememts) {
			element.Setup(this);
			Model.OnGenericEvent += element.PlaySoundEffectIfEventCalled;
		}
	}
	protected override void UpdateBehaviour () {
		base.UpdateBehaviour ();

		// TimeLineWatch is only created in Timeline mode, so event-mode views skip this step.
		if ((TimeLineWatch != null) && TimeLineWatch.IsRunning) {
			TimeLineWatch.UpdateTime();
		}
	}
	protected override void OnDestroyBehaviour () {
		base.OnDestroyBehaviour ();

		foreach (AudioElement element in SfxElememts) {
			if (TimeLineWatch != null) {
				TimeLineWatch.OnRunningTimeUpdated -= element.PlaySoundEffectIfTimeReached;
			}
			// This runs in both modes; removing a handler that was never added leaves a C# event
			// unchanged.
			Model.OnGenericEvent -= element.PlaySoundEffectIfEventCalled;
		}
	}
	#endregion
}
