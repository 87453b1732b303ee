using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags items from the window of a critter habitat's feed onto the map.
/// EnterInteractionMode opens the window (CritterHabitatFeedWindow) for a habitat; EndInteractionMode
/// closes it and raises OnEndInteractionMode, which the drag tools hear.
/// </summary>
public class CritterHabitatDragController : DragInteractionController<CritterHabitatDragController>
{
	public void EnterInteractionMode(GameObject target)
	{
		ShowSeedWindowFor(target);
	}
}
