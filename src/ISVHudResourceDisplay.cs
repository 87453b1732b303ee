using UnityEngine;

/// <summary>
/// A HUD counter of one or more resources, which doobers fly to and update.
/// </summary>
public interface ISVHudResourceDisplay
{
	bool DisplaysResource(string resourceName);
	GameObject GetDooberAnchor();
	bool IsNotOnHUD();
	void SetDisplayAmount(string resource, int totalAmount, int deltaAmount);
}
