using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the new user flow (NUF) steps of a tutorial match. A step is a list of actions, each named
/// by its TMA_* class and given its serialized fields. Once the match runs and the intro's camera
/// zoom-in is done, the first step is queued; the actions of a step run one after the other, each
/// once the one before has finished, and then the next queued step (see QueueNUFStep) starts. A
/// step may wait for an event of the match before its actions run (WaitFor). The inspector lists
/// hold the scene objects the actions refer to by id. Without a match (no Level) the steps start at once.
/// </summary>
public class TutorialMatchController : MonoBehaviour
{
    [Serializable]
    public class AnimatorReference
    {
        public string Id;
        public Animator Animator;
    }

    [Serializable]
    public class GameObjectReference
    {
        public string Id;
        public GameObject GameObject;
    }

    [Serializable]
    public class UISpotReference
    {
        public string Id;
        public RectTransform RectTransform;
    }

    [Serializable]
    public class NUFAction
    {
        /// <summary>Class name of the action, e.g. "TMA_ShowDialogBoxForNUFStep".</summary>
        public string ActionType;
        public NUFStepSerializedFields Fields;
    }

    [Serializable]
    public class NUFStep
    {
        public string Id;
        /// <summary>
        /// What the step waits for once it is reached: empty for nothing, "CardPlayed" for a card
        /// that the local player plays from then on, once its units stand on the map.
        /// </summary>
        public string WaitFor;
        public List<NUFAction> Actions = new List<NUFAction>();
    }

    public List<AnimatorReference> Animators = new List<AnimatorReference>();
    public List<GameObjectReference> ReferencedGameObjects = new List<GameObjectReference>();
    public List<UISpotReference> UISpots = new List<UISpotReference>();

    public List<NUFStep> Steps = new List<NUFStep>();
    public string FirstStepId;

    public Dictionary<string, IndicatorUIElement> CurrentlyActiveIndicators = new Dictionary<string, IndicatorUIElement>();

    public TutorialUIHandler TutorialUIHandler
    {
        get { return TutorialUIHandler.Instance; }
    }

    private readonly Queue<string> queuedSteps = new Queue<string>();
    private NUFStep currentStep;
    private int currentActionIndex;
    private TutorialMatchActionBase currentAction;
    private int cardsPlayed;
    private int cardsPlayedWhenStepReached;
    private bool zoomInFinished;

    private IEnumerator Start()
    {
        // The tutorial takes over once the intro's camera zoom-in is done (the HUD stays hidden there
        // in a tutorial match).
        if (InGameCameraController.Instance != null)
        {
            InGameCameraController.Instance.OnZoomInAnimationFinished += HandleZoomInFinished;
        }
        else
        {
            zoomInFinished = true;
        }
        yield return new WaitUntil(() => Level.Instance == null || (zoomInFinished && Level.Instance.CurrentGameState == GameState.Running));
        if (Level.Instance != null)
        {
            Level.Instance.OnSyncedPlayerUsedCard += HandlePlayerUsedCard;
        }
        if (!string.IsNullOrEmpty(FirstStepId))
        {
            QueueNUFStep(FirstStepId);
        }
    }

    public void QueueNUFStep(string stepId)
    {
        queuedSteps.Enqueue(stepId);
    }

    private void Update()
    {
        // Several actions may finish at once, so run on until one is still busy.
        while (currentAction == null || currentAction.Finished)
        {
            if (!StartNextAction())
            {
                return;
            }
        }
    }

    private bool StartNextAction()
    {
        currentAction = null;
        if (currentStep == null || currentActionIndex >= currentStep.Actions.Count)
        {
            if (queuedSteps.Count == 0)
            {
                currentStep = null;
                return false;
            }
            string stepId = queuedSteps.Dequeue();
            currentStep = Steps.Find(x => x.Id == stepId);
            currentActionIndex = 0;
            cardsPlayedWhenStepReached = cardsPlayed;
            if (currentStep == null)
            {
                Debug.LogError("TutorialMatchController: no NUF step with id " + stepId);
                return true;
            }
        }
        if (currentActionIndex == 0 && !IsStepConditionMet(currentStep))
        {
            return false;
        }

        NUFAction actionDefinition = currentStep.Actions[currentActionIndex++];
        currentAction = CreateAction(actionDefinition.ActionType);
        if (currentAction == null)
        {
            return true;
        }
        currentAction.Initialize(this, actionDefinition.Fields);
        currentAction.Activate();
        return true;
    }

    private bool IsStepConditionMet(NUFStep step)
    {
        if (step.WaitFor == "CardPlayed")
        {
            return cardsPlayed > cardsPlayedWhenStepReached;
        }
        return string.IsNullOrEmpty(step.WaitFor);
    }

    private void HandleZoomInFinished()
    {
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;
        zoomInFinished = true;
    }

    private void HandlePlayerUsedCard(PlayerSlot slot, string entityId, int entityLevel)
    {
        if (slot == Level.Instance.LocalPlayer.Slot)
        {
            cardsPlayed++;
        }
    }

    private void OnDestroy()
    {
        if (Level.Instance != null)
        {
            Level.Instance.OnSyncedPlayerUsedCard -= HandlePlayerUsedCard;
        }
    }

    private static TutorialMatchActionBase CreateAction(string actionType)
    {
        Type type = string.IsNullOrEmpty(actionType) ? null : Type.GetType(actionType);
        if (type == null || !typeof(TutorialMatchActionBase).IsAssignableFrom(type))
        {
            Debug.LogError("TutorialMatchController: unknown action " + actionType);
            return null;
        }
        return (TutorialMatchActionBase)Activator.CreateInstance(type);
    }

    public IndicatorUIElement GetActiveIndicatorWithId(string id)
    {
        IndicatorUIElement indicator;
        CurrentlyActiveIndicators.TryGetValue(id, out indicator);
        return indicator;
    }

    public void AddIndicatorInfo(string id, IndicatorUIElement indicator)
    {
        CurrentlyActiveIndicators[id] = indicator;
    }

    public void RemoveIndicatorInfo(string id)
    {
        CurrentlyActiveIndicators.Remove(id);
    }
}
