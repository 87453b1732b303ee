using UnityEngine;

/// <summary>
/// A reward that is granted with doobers flying from a point on the screen.
/// </summary>
public interface IDooberableReward
{
	void GrantWithDoobers(Vector3 uiPosition, int index = 0);
}
