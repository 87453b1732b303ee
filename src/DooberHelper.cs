using UnityEngine;

public class DooberHelper : MonoBehaviour
{
	public HarvestDoober harvestPrefab = null;
	public PopOffDoober popOffPrefab = null;
	public TouchInteractionFeedback touchInteractionFeedback = null;

	// have read only access to hinting at the game object
	private static DooberHelper _instance = null;

	public static DooberHelper Instance
	{
		get
		{
			return _instance; 
		}
	}

	void Awake()
	{
		// The last instance to wake replaces any earlier one; nothing clears the reference when an
		// instance is destroyed.
		_instance = this;
	}
}
