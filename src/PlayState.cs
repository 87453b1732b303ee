/// <summary>
/// The default state: the player is on the own farm, playing.
/// </summary>
public class PlayState : SVGameState
{
	public static PlayState Instance { get; private set; }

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
