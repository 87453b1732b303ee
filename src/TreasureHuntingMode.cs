using UnityEngine;

/// <summary>
/// Present (Instance set) while treasure hunting is switched on in this build; the lighthouse
/// button does nothing without it.
/// </summary>
public class TreasureHuntingMode : MonoBehaviour
{
	public static TreasureHuntingMode Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
