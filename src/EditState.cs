/// <summary>
/// The game state in which the player moves, stores or sells an object of the farm; it is pushed
/// when an object is held long enough to edit it.
/// </summary>
public class EditState : SVGameState
{
	public static EditState Instance { get; private set; }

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
