/// <summary>
/// The game state of a tutorial step that keeps the player in the market until an item is bought
/// and placed.
/// </summary>
public class ForcedMarketState : SVGameState
{
	public static ForcedMarketState Instance { get; private set; }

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
