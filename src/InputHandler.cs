/*
 * Turns Unity mouse and keyboard input into events and drag state, and places a drop handle while
 * a card is being dragged. Each frame, Update runs TestForInput and then UpdateDropHandle.
 * TestForInput either forwards an explicit drag started through StartDragging or SetDragging, or
 * tracks a mouse press that becomes a map drag once the pointer has moved far enough from where
 * the press began. UpdateDropHandle pulls the mouse's world position into the drop zones the
 * player's faction may use, can snap it to the grid, and searches outward in grid-sized rings for
 * a spot with no buildings or landmarks.
 */
using UnityEngine;
using System.Collections.Generic;
using TrueSync;
using System.Linq;
using System;

public class InputHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one returned by Instance.
    /// </summary>
    public static InputHandler _instance;
    public bool IsDragging;
    Vector3 StartDragPos;
    Vector3 DragPosLastFrame;
    /// <summary>
    /// Set on the first press and cleared on release or when a card drag begins; while it is set
    /// StartDragPos stays fixed, so TotalDrag is measured from the press point.
    /// </summary>
    bool IsRegisteredForDrag;

    /// <summary>
    /// Whether the players are dragging the map
    /// </summary>
    public bool IsMapDragging;

    /// <summary>
    /// Each event starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<Vector3> OnStartDragging = (mousePos) => { };
    public event Action<Vector3> OnDragging = (mousePos) => { };
    public event Action<Vector3> OnStopDragging = (mousePos) => { };
    public event Action<TSVector> OnClicked = (clickPosInWorld) => { };
    public event Action<KeyCode> OnKeyDown = (kcode) => { };
    /// <summary>
    /// Compared with TotalDrag, which comes from Input.mousePosition, so this is in screen pixels.
    /// </summary>
    public float DragMinDistance = 20f;


    public GameObject UnitDropHandle;
    private Rigidbody2D UnitDropHandleRigBody;

    public bool UseGrid;
    /// <summary>
    /// Used for grid snapping and also as the step size between search rings in UpdateDropHandle.
    /// </summary>
    public float GridSize;

    /// <summary>
    /// Set by SetupDropHandle; while false, TestIfHitSth reports no hits and the handle goes
    /// straight to the target position.
    /// </summary>
    private bool CheckLayersOnDrop;
    public LayerMask LayerMask;


    public static InputHandler Instance
    {
        get
        {
            return _instance;
        }
    }

    private Vector3 CurrentDragPos
    {
        get
        {
            return Input.mousePosition;
        }
    }

    void Awake()
    {
        _instance = this;
        UnitDropHandleRigBody = UnitDropHandle.GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        CardDragHandler.Instance.OnStartDraggingCard += HandleCardDraggerStartedDragging;
    }

    /// <summary>
    /// Runs when card dragging begins and cancels any pending or active map drag, so the two drags
    /// never run together.
    /// </summary>
    private void HandleCardDraggerStartedDragging()
    {
        IsMapDragging = false;
        IsRegisteredForDrag = false;
    }

    void Update()
    {
        TestForInput();
        UpdateDropHandle();
    }

    public void UpdateDropHandle()
    {
        // The drop handle moves only while a card is being dragged.
        if (!CardDragHandler.Instance.IsCurrentlyDragging)
            return;

        //get base drop position
        
        var mousePos = GetMouseWorldPos();
        var trackPos = mousePos;
        // Held spells skip the zone clamp, so their start position can lie outside every allowed
        // drop zone.
        if (!Level.Instance.PlayerIsHoldingSpell)
            mousePos = GetClosestPosInAllowedDropZones(mousePos);

        if (UseGrid)
            mousePos = GetTiledMousePosFromPos(mousePos);

        //perform box cast at current position and going outwards from there
        bool hitBuilding, hitLandmark;
        TestIfHitSth(mousePos, out hitBuilding, out hitLandmark);

        // Picks up the clamped and snapped position so the no-hit case places the handle there.
        trackPos = mousePos;

        if (!hitBuilding && !hitLandmark)
        {
            UnitDropHandle.transform.position = trackPos.ToVector2(); 
        }
        else
        {
            //find and set a valid position where we aren't hitting landmarks and buildings
            var testPos = new Vector3();
            var validPos = new Vector3();
            // The first ring is the eight neighbours one grid step away, starting at (-1,-1) and
            // going round the square.
            List<Vector2> searchDirections = new List<Vector2>();
            searchDirections.Add(new Vector2(-1, -1));
            searchDirections.Add(new Vector2(0, -1));
            searchDirections.Add(new Vector2(1, -1));
            searchDirections.Add(new Vector2(1, 0));
            searchDirections.Add(new Vector2(1, 1));
            searchDirections.Add(new Vector2(0, 1));
            searchDirections.Add(new Vector2(-1, 1));
            searchDirections.Add(new Vector2(-1, 0));

            List<Vector2> testPositions = new List<Vector2>();
            // Offsets are in world units; for example, a GridSize of 0.5 turns (-1,-1) into
            // (-0.5,-0.5).
            searchDirections.ForEach(x => testPositions.Add(x * GridSize));

            var searchIndex = 0;
            var ringCount = 0;
            // This sets an upper bound on useful search distance: the distance to each allowed
            // zone's centre plus its half-diagonal. For example, a zone 3 units away with extents
            // (2,1) gives about 5.24, so with GridSize 1 the loop stops after the sixth ring,
            // since 6 > 5.24.
            var maxSearchDist = 0f;
            foreach (var dz in Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(GameManager.Instance.PlayerFaction)))
                maxSearchDist = Mathf.Max(maxSearchDist, Vector3.Distance(dz.Collider.bounds.center, mousePos) + dz.Collider.bounds.extents.magnitude);
            // Loops until a sampled spot is free of buildings and landmarks, or until a ring lies
            // past every allowed drop zone, in which case the handle stays at the start position.
            while (hitBuilding || hitLandmark)
            {
                //sample position outwards from start position
                testPos = mousePos + testPositions[searchIndex].ToVector3();
                // Samples are clamped into allowed zones whether or not a spell is held.
                validPos = GetClosestPosInAllowedDropZones(testPos);
                trackPos = validPos;
                TestIfHitSth(validPos, out hitBuilding, out hitLandmark);

                searchIndex++;
                if (searchIndex == searchDirections.Count)
                {
                    ringCount++;
                    // A zero GridSize would repeat the same samples forever, so the search ends
                    // after the first ring and the handle stays at the start position.
                    if (GridSize == 0f || ringCount * Mathf.Abs(GridSize) > maxSearchDist)
                    {
                        trackPos = mousePos;
                        break;
                    }
                    // The next ring is built from the current one. Entries with x == y produce
                    // three offsets: one step further on both axes, on x only, and on y only.
                    // Other entries produce one offset, stepped on y if their x differs from the
                    // first entry's x, otherwise stepped on x. For example, (-1,-1) gives (-2,-2),
                    // (-2,-1) and (-1,-2), and (0,-1) gives (0,-2). Mathf.Sign returns 1 for zero.
                    var allSearchDirs = new List<Vector2>();
                    var baseDir = searchDirections[0];

                    //firstly find inside ring
                    for (int i = 0; i < searchDirections.Count; i++)
                    {
                        var dir = searchDirections[i];
                        if(dir.x == dir.y)
                        {
                            var newDir = new Vector2();
                            newDir.x = dir.x + Mathf.Sign(dir.x);
                            newDir.y = dir.y + Mathf.Sign(dir.y);
                            var newDir1 = new Vector2();
                            newDir1.x = dir.x + Mathf.Sign(dir.x);
                            newDir1.y = dir.y;
                            var newDir2 = new Vector2();
                            newDir2.x = dir.x;
                            newDir2.y = dir.y + Mathf.Sign(dir.y);
                            allSearchDirs.Add(newDir);
                            allSearchDirs.Add(newDir1);
                            allSearchDirs.Add(newDir2);
                        }
                        else
                        {
                            var newDir = new Vector2();
                            if(dir.x != baseDir.x)
                            {
                                newDir.x = dir.x;
                                newDir.y = dir.y + Mathf.Sign(dir.y);
                            }
                            else if(dir.y != baseDir.y)
                            {
                                newDir.x = dir.x + Mathf.Sign(dir.x);
                                newDir.y = dir.y;
                            }
                            allSearchDirs.Add(newDir);
                        }
                    }
                    // Starts again at the first entry of the new ring and rescales its offsets by
                    // GridSize.
                    searchIndex = 0;
                    searchDirections = allSearchDirs;
                    testPositions = new List<Vector2>();
                    searchDirections.ForEach(x => testPositions.Add(x * GridSize));
                }
            }


            // If the search ran out, this is the start position even though it overlaps something.
            UnitDropHandle.transform.position = trackPos.ToVector2();

        }
    }

    private void TestIfHitSth(Vector3 pos, out bool hitBuilding, out bool hitLandmark)
    {
        hitBuilding = false;
        hitLandmark = false;
        // An unrotated box the size of the handle's local scale is centred on pos; z is dropped
        // when pos is used as a Vector2. Colliders on any layer are returned, but only the
        // Building and Landmarks layers set a flag.
        var rays = Physics2D.OverlapBoxAll(pos, UnitDropHandle.transform.localScale, 0f);
        if (CheckLayersOnDrop)
        {
            foreach (var item in rays)
            {
                if (item.gameObject.layer == LayerMask.NameToLayer("Building"))
                {
                    hitBuilding = true;
                }
                if (item.gameObject.layer == LayerMask.NameToLayer("Landmarks"))
                {
                    hitLandmark = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns pos unchanged if it lies inside an allowed zone's bounds; otherwise it returns the
    /// nearest point on the nearest bounds. If no zone allows the player's faction, it returns
    /// Vector3.zero. Bounds are axis-aligned 3D boxes, so z is clamped as well.
    /// </summary>
    private Vector3 GetClosestPosInAllowedDropZones(Vector3 pos)
    {
        PlayerSlot slot = GameManager.Instance.PlayerFaction;

        var dzs = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(slot));

        var closestPoint = Vector3.zero;
        var closestmDist = float.PositiveInfinity;
        for (int i = 0; i < dzs.Count; i++)
        {
            var dz = dzs[i];

            var testPos = dz.Collider.bounds.ClosestPoint(pos);
            if (dz.Collider.bounds.Contains(pos))
                testPos = pos;

            var dir = testPos - pos;
            var dist = dir.magnitude;

            if (dist < closestmDist)
            {
                closestPoint = testPos;
                closestmDist = dist;
            }
        }
        return closestPoint;
    }

    /// <summary>
    /// Using unity's inputsystem
    /// Use this only for inputs where there are no alternatives provided in the Input class
    /// </summary>
    private void TestForInput()
    {
        // During an explicit drag, releasing the button ends it; otherwise OnDragging receives the
        // screen position every frame.
        if (IsDragging)
        {
            if (Input.GetMouseButtonUp(0))
            {
                SetDragging(false);
                return;
            }
            else
            {
                OnDragging(Input.mousePosition);
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 clickPosInWorld = GetMouseWorldPos();
                // OnClicked is raised on every press before drag detection, so a press that later
                // becomes a map drag also counts as a click.
                OnClicked(clickPosInWorld.ToTSVector());
                if (!IsRegisteredForDrag)
                {
                    StartDragPos = CurrentDragPos;
                    IsRegisteredForDrag = true;
                }
            }
            if (Input.GetMouseButton(0))
            {
                // With the default DragMinDistance of 20, the pointer must move 20 pixels from the
                // press point, and no card may be dragging, before map dragging starts.
                if (!IsMapDragging && TotalDrag.magnitude >= DragMinDistance)
                {
                    if (CardDragHandler.Instance == null || !CardDragHandler.Instance.IsCurrentlyDragging)
                    {
                        // The first DeltaDrag is measured from where the threshold was crossed,
                        // not from the press point.
                        DragPosLastFrame = CurrentDragPos;
                        IsMapDragging = true;
                    }
                }

                if (IsMapDragging)
                {

                    // The delta is the previous position minus the current one, so moving the
                    // pointer right gives a negative x. It is not cleared when map dragging ends.
                    DeltaDrag = DragPosLastFrame - CurrentDragPos;
                    DragPosLastFrame = CurrentDragPos;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                IsMapDragging = false;
                IsRegisteredForDrag = false;
            }

        }
        if (Input.anyKeyDown)
        {
            // Every KeyCode is checked in any frame where some key went down, and OnKeyDown fires
            // once for each key pressed.
            foreach (KeyCode keyCode in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(keyCode))
                {
                    OnKeyDown(keyCode);
                }
            }
        }
    }

    public Vector3 DeltaDrag { get; set; }

    public Vector3 TotalDrag
    {
        get
        {
            // In screen pixels: the press start minus the current pointer position. It only has
            // meaning while a press is registered.
            return StartDragPos - CurrentDragPos;
        }
    }

    #region Dragging
    public void StartDragging(Vector3 startPos)
    {
        SetDragging(true, useStartPosOverride:true, overrideStartPos:startPos);
    }

    public void StartDragging()
    {
        SetDragging(true, false);
    }

    /// <summary>
    /// Starting raises OnStartDragging with either the override or the current mouse position.
    /// Stopping always raises OnStopDragging, even if no drag was active.
    /// </summary>
    public void SetDragging(bool newState, bool useStartPosOverride = false, Vector3 overrideStartPos = new Vector3())
    {
        IsDragging = newState;
        if(newState)
        {
            var posToTrack = useStartPosOverride ? overrideStartPos : Input.mousePosition; 
            OnStartDragging(posToTrack);
        }
        else
        {
            OnStopDragging(Input.mousePosition);
        }
    }
    #endregion

    #region Utility Funcs
    /// <summary>
    /// Returns the given position rounded to the grid size
    /// </summary>
    /// <returns></returns>
    public Vector3 GetTiledMousePosFromPos(Vector3 pos)
    {
        // Example with GridSize 0.5: x = 1.3 becomes 2.6, rounds to 3, and returns 1.5.
        // Mathf.Round sends exact halves to the even number.
        int xCoord = (int)Mathf.Round(pos.x / GridSize);
        int yCoord = (int)Mathf.Round(pos.y / GridSize);
        int zCoord = (int)Mathf.Round(pos.z / GridSize);
        Vector3 gridPos = new Vector3(xCoord * GridSize, yCoord * GridSize, zCoord * GridSize);
        return gridPos;
    }

    /// <summary>
    /// Returns the world space position of the mouse pointer or 
    /// 0,0 if the mouse didn't hit anything, with z set to 0.1
    /// </summary>
    /// <returns></returns>
    public Vector3 GetMouseWorldPos()
    {
        var pos = new Vector3(0f, 0f, 0f);

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // This is a 3D physics raycast up to 1000 units, filtered by LayerMask. On a miss, x and y
        // stay 0.
        if (Physics.Raycast(ray, out hit, 1000f, (int)LayerMask))
        {
            pos = hit.point;
        }
        pos.z = 0.1f;
        return pos;
    } 
    #endregion

    public void SetupDropHandle(float sizeW, float sizeH, UnitType unitTypeToSetupFor)
    {
        UnitDropHandle.transform.localScale = new Vector3(sizeW, sizeH, 1f);
        // Only ground units and buildings check for overlap with buildings and landmarks when
        // dropped.
        if (unitTypeToSetupFor == UnitType.Ground || unitTypeToSetupFor == UnitType.Building)
        {
            CheckLayersOnDrop = true;
        }
        else
        {
            CheckLayersOnDrop = false;
        }

    }
}


/// <summary>
/// Serializable so Unity can store and edit the pair on serialized objects.
/// </summary>
[System.Serializable]
public class StringToStringMapping
{
    public string Key, Value;
} 
