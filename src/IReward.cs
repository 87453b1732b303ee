/// <summary>
/// A reward of an amount of one item.
/// </summary>
public interface IReward
{
	string ItemId { get; }
	int Quantity { get; }
}
