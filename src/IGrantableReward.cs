/// <summary>
/// A reward that can be put straight into the player's inventory.
/// </summary>
public interface IGrantableReward
{
	string ItemId { get; }
	int Quantity { get; }

	/// <summary>
	/// Returns false when the reward could not be granted.
	/// </summary>
	bool Grant(bool allowMaxOverflow = false);
}
