using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of rewards (item and count) to come out as doobers together: read with the boosts that
/// raise doobers applied, or sprayed from a place in the world.
/// </summary>
public class DooberBatch
{
	private readonly Dictionary<string, int> _rewards = new Dictionary<string, int>();

	public void Add(string itemId, int count)
	{
		int current;
		_rewards.TryGetValue(itemId, out current);
		_rewards[itemId] = current + count;
	}

	/// <summary>
	/// The counts the batch would give, without giving them; with applyBoosts each count goes
	/// through the active doober boosts (parameters passed on to them).
	/// </summary>
	public void PeekDoobers(bool applyBoosts, object[] boostParameters, out Dictionary<string, int> rewardToCount)
	{
		rewardToCount = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> reward in _rewards)
		{
			int count = applyBoosts ? BoostManager.ApplyBoost(reward.Value, BoostModifierType.Doobers, boostParameters ?? new object[] { reward.Key }) : reward.Value;
			rewardToCount[reward.Key] = count;
		}
	}

	/// <summary>
	/// Gives the batch to the player as doobers flying from a world position.
	/// </summary>
	public void Spawn(Vector3 position, bool applyBoosts)
	{
		Dictionary<string, int> rewardToCount;
		PeekDoobers(applyBoosts, null, out rewardToCount);
		int index = 0;
		foreach (KeyValuePair<string, int> reward in rewardToCount)
		{
			if (reward.Value > 0)
			{
				UIHelper.DooberReward(reward.Key, reward.Value, position, index++);
			}
		}
	}

	/// <summary>
	/// The reward for building an object: its build item and amount, from where it stands.
	/// </summary>
	public static void SpawnBuildDoober(GameObject building)
	{
		if (building == null)
		{
			return;
		}
		SVDataScript dataScript = building.GetComponent<SVDataScript>();
		ProtoMarketItem data = dataScript == null ? null : dataScript.Data as ProtoMarketItem;
		if (data == null || string.IsNullOrEmpty(data.buildItem) || data.buildAmount <= 0)
		{
			return;
		}
		DooberBatch batch = new DooberBatch();
		batch.Add(data.buildItem, data.buildAmount);
		batch.Spawn(building.transform.position, true);
	}
}
