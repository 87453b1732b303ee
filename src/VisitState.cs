/// <summary>
/// The player is visiting a neighbour's farm.
/// </summary>
public class VisitState : SVGameState
{
	public static VisitState Instance { get; private set; }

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
