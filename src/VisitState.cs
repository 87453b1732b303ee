/// <summary>
/// The player is visiting a neighbour's farm; leaving the state brings the player home.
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

	protected internal override void OnExitState()
	{
		base.OnExitState();
		if (NeighborVisitManager.Instance != null)
		{
			NeighborVisitManager.Instance.EndVisit();
		}
	}
}
