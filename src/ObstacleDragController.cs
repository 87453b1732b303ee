using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags a clearing tool from the obstacle's window onto an
/// obstacle. EnterInteractionMode opens the window for an obstacle (ending the mode still on);
/// EndInteractionMode closes it and raises OnEndInteractionMode, which the drag tools and obstacles
/// hear.
/// </summary>
public class ObstacleDragController : DragInteractionController<ObstacleDragController>
{
	public ProtoData CurrentObstacle { get; private set; }

	public void EnterInteractionMode(GameObject target, ProtoData obstacle)
	{
		// A mode still on (a tool dropped and refused) ends first, so its obstacle takes tools again.
		if (CurrentTarget != null)
		{
			EndInteractionMode();
		}
		CurrentObstacle = obstacle;
		ShowSeedWindowFor(target);
	}

	public override void EndInteractionMode()
	{
		CurrentObstacle = null;
		base.EndInteractionMode();
	}
}
