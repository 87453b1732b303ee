using UnityEngine;

/// <summary>
/// The state a full-screen panel puts the game in: the HUD shrinks to a mini HUD at one side of
/// the screen. Popping the state returns the HUD to the default state's; the side goes back to
/// the left for the next time.
/// </summary>
public class MiniHudState : SVGameState
{
	public enum MiniHudPosition
	{
		Left,
		Right
	}

	public static MiniHudState Instance { get; private set; }

	/// <summary>The side of the screen the mini HUD stands at.</summary>
	public MiniHudPosition Position { get; private set; }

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

	public void SetPosition(MiniHudPosition position, bool animate = true)
	{
		Position = position;
	}

	protected internal override void OnExitState()
	{
		Position = MiniHudPosition.Left;
	}
}
