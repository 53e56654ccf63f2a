/*
 * Refreshes every child drop zone together whenever any zone's allowed players change. Change
 * events only set a flag, and Update then refreshes all zones once. Several changes in the same
 * frame therefore cause one refresh, run after the handlers rather than inside them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropZoneHandler : MonoBehaviour
{
    public List<DropZone> DropZones;

    public static DropZoneHandler Instance;

    private bool UpdateAllVisbilities;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Replaces any list set in the inspector with the DropZones found under this object.
        var dropzones = gameObject.GetComponentsInChildren<DropZone>();
        DropZones = new List<DropZone>(dropzones);

        foreach (var dropZone in DropZones)
        {
            dropZone.OnPlayersAllowedToDropChanged += HandlePlayerControlChanged;
        }
    }

    void HandlePlayerControlChanged()
    {
        UpdateAllVisbilities = true;
    }


    void Update()
    {
        if (UpdateAllVisbilities)
        {
            foreach (var dropzone in DropZones)
            {
                dropzone.UpdateVisibilityAfterOwnerChange();
            }
            UpdateAllVisbilities = false;
        }
    }


    private void OnDestroy()
    {
        foreach (var dropZone in DropZones)
        {
            dropZone.OnPlayersAllowedToDropChanged -= HandlePlayerControlChanged;
        }
    }
}
