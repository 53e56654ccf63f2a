/*
 * Moves a registered UI card with the pointer and shrinks it as it travels. RegisterDragCardObj
 * records the card and its anchored starting position; InputHandler events then supply the drag
 * start point, each drag update and the release, which restores scale and position and unregisters
 * the card. A single instance is exposed through Instance, set in Awake.
 */
using Doozy.Engine;
using System;
using UnityEngine;
using Warzone.Common;
using Warzone.UI;

public enum DragDistanceType
{
    Card,
    Ammo,
    /// <summary>
    /// Short shares Card's value, so it also gets Card's halved drag distance.
    /// </summary>
    Short = Card
}

public class CardDragHandler : MonoBehaviour
{
    // Singleton
    static CardDragHandler _instance = null;
    public static CardDragHandler Instance { get { return _instance; } }

    /// <summary>
    /// Start with empty delegates so both events can be invoked without a null check.
    /// </summary>
    public event Action OnStartDraggingCard = () => { };
    public event Action OnStopDraggingCard = () => { };

    // General
    public float CardDragScaleFalloff = 175f;

    GameObject TargetCardObj;
    Vector3 StartDragMousePos;
    Vector2 DraggedObjStartingPos;

    RectTransform TargetCardRectTransform { get { return TargetCardObj.transform as RectTransform; } }

    DragDistanceType DragDistanceType;

    /// <summary>
    /// Rewritten on every drag update: true only while the card has shrunk to zero scale; release
    /// leaves the last value.
    /// </summary>
    public bool DraggedCardLeftDeck { get; set; }

    public bool IsCurrentlyDragging
    {
        get { return TargetCardObj != null; }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Set listeners from global input manager          // Shouldnt be found here for GlobalManagerToggling, but "Start" necessary to allow other components of instance to set variables in "Awake"?...
        if (InputHandler.Instance != null)
        {
            InputHandler.Instance.OnStartDragging += HandleStartDraggingCard;
            InputHandler.Instance.OnDragging += HandleDraggingCard;
            InputHandler.Instance.OnStopDragging += HandleStopDragging;
        }
    }

    public void RegisterDragCardObj(GameObject obj, DragDistanceType dragDistType)
    {
        TargetCardObj = obj;
        DragDistanceType = dragDistType;
        DraggedObjStartingPos = TargetCardRectTransform.anchoredPosition;

        OnStartDraggingCard();
    }

	void HandleDraggingCard(Vector3 mousePos)
	{
        if (TargetCardObj == null)
            return;

        // With the default 175, Card drags vanish after 87.5 canvas units and Ammo drags after
        // 175.
        float maxDragDistance = CardDragScaleFalloff;
        if (DragDistanceType == DragDistanceType.Card)
            maxDragDistance /= 2f;

        Vector3 mouseAsScreenPos = Camera.main.ScreenToViewportPoint(mousePos);
        
        float CanvasScaleForLongAndShortResolutions = IngameUI.Instance.Canvas.scaleFactor;

        // Pointer movement is divided by the canvas scale factor so the card tracks the pointer in
        // canvas units.
        Vector3 dragDelta = (mousePos - StartDragMousePos) / CanvasScaleForLongAndShortResolutions;

        TargetCardRectTransform.anchoredPosition = DraggedObjStartingPos + new Vector2(dragDelta.x, dragDelta.y);

        var newObjRelativeSize = maxDragDistance;
        // Scale falls linearly with distance: at 87.5, moving 43.75 units gives 0.5, and anything
        // past 87.5 clamps to 0.
        var scale = Mathf.Clamp01(1-dragDelta.magnitude/newObjRelativeSize);
        TargetCardRectTransform.localScale = new Vector3(scale, scale, scale);

        DraggedCardLeftDeck = scale == 0 ? true : false;
    }

    void HandleStartDraggingCard(Vector3 mousePos)
    {
        StartDragMousePos = mousePos;
    }

    /// <summary>
    /// Restores the registered card, if any; does nothing when no card is registered.
    /// </summary>
    void HandleStopDragging(Vector3 ignoredObj)
    {
        if (TargetCardObj == null)
            return;

        TargetCardRectTransform.localScale = new Vector3(1f, 1f, 1f);
        TargetCardRectTransform.anchoredPosition = DraggedObjStartingPos;
        // Clearing the target makes IsCurrentlyDragging false and makes later drag updates return
        // early.
        TargetCardObj = null;

        OnStopDraggingCard();
    }  
}
