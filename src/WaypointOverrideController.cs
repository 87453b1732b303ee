using UnityEngine;

/// <summary>
/// Put on a child of an object that a WaypointPathController moves, to give that object its own
/// path and timing. Only the values that are set (waypoints given, times above zero, clips
/// present) replace the controller's.
/// </summary>
public class WaypointOverrideController : MonoBehaviour
{
	public GameObject[] waypoints;
	public float worldUnitsPerSecond;
	public float secondsToCompletePath;
	public AnimationClip movingAnimation;
	public AnimationClip stoppingAnimation;
	public AnimationClip doneAnimation;

	public void ApplyOverride(WaypointPathController controller)
	{
		if (waypoints != null && waypoints.Length > 0)
		{
			controller._waypoints = waypoints;
		}
		if (worldUnitsPerSecond > 0f)
		{
			controller._worldUnitsPerSecond = worldUnitsPerSecond;
		}
		if (secondsToCompletePath > 0f)
		{
			controller._secondsToCompletePath = secondsToCompletePath;
		}
		if (movingAnimation != null)
		{
			controller.MovingAnimation = movingAnimation;
		}
		if (stoppingAnimation != null)
		{
			controller.StoppingAnimation = stoppingAnimation;
		}
		if (doneAnimation != null)
		{
			controller.DoneAnimation = doneAnimation;
		}
	}
}
