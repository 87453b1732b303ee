using System.Collections.Generic;

/// <summary>
/// A cross-game reward: an amount of an item, with the weight it is drawn with and the player
/// who sent it. Install incentives are the rewards for installing another of the maker's games.
/// </summary>
public class VilleReward
{
	public string ItemId;
	public int Amount;
	public int Weight;
	public string Sender;
	public bool isInstallIncentive;

	/// <summary>Reads {"id": item, "amount": n}; null when the data names no item.</summary>
	public static VilleReward FromJson(Dictionary<string, object> item, int weight, string sender = null)
	{
		if (item == null)
		{
			return null;
		}
		string itemId = item.GetOrDefault<string>("id", null);
		if (string.IsNullOrEmpty(itemId))
		{
			return null;
		}
		VilleReward reward = new VilleReward();
		reward.ItemId = itemId;
		reward.Amount = item.GetOrDefault("amount", 0);
		reward.Weight = weight;
		reward.Sender = sender;
		return reward;
	}

	public int GetAmount()
	{
		return Amount;
	}
}
