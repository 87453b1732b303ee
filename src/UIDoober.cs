using UnityEngine;

/// <summary>
/// Doobers launched from a point of the UI: the reward flies from there to the HUD and is granted
/// when collected, recorded under source.
/// </summary>
public static class UIDoober
{
	public static GameObject Create(string itemId, int amount, Vector3 position, string source)
	{
		return UIHelper.DooberReward(itemId, amount, position, 0, false, false, false, false, true, false, 0f, source);
	}
}
