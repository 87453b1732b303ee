/// <summary>
/// The market dialog is open over the farm.
/// </summary>
public class MarketState : SVGameState
{
	public static MarketState Instance { get; private set; }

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
