/*
 * A harvest drag tool with no fixed target: each hit sends "harvest_drag_tool" to the hit
 * delegate, and a true result stops the drag.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropHarvestTool : CropToolBase 
{
    public void Setup(Transform _parent, HashSet<GameObject> mapObjects, GameObject targetObject)
    {
        // A null target lets the base loop interact with any object in mapObjects; closing the
        // crop seed window then destroys the dragged container.
        _Setup(_parent, mapObjects, null, false);
        CropSeedWindow.CropWindowDestroyed += HandleCropWindowDestroyed;
    }
    
    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        if (interactDelegate.OnInteract("harvest_drag_tool"))
        {
            shouldInterruptDrag = true;
        }
    }

    private void HandleCropWindowDestroyed()
    {
        if (_modelContainer != null)
        {
            Destroy(_modelContainer);
        }
    }

    private void OnDestroy()
    {
        CropSeedWindow.CropWindowDestroyed -= HandleCropWindowDestroyed;
    }
}
