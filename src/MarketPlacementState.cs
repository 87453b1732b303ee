using System;

/// <summary>
/// The player is placing an item bought in the market; ExitState is raised when that ends, so a
/// placement left without confirming can be cancelled.
/// </summary>
public class MarketPlacementState : SVGameState
{
	public static MarketPlacementState Instance { get; private set; }

	public static event Action ExitState;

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
		if (ExitState != null)
		{
			ExitState();
		}
	}
}
