using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A treasure chest on the board holding rewards (currencyIds with currencyAmounts). A tap opens
/// it (once WaitTime has passed): the rewards spray out as doobers, OnRewardsApplied is raised with them and the map chunk
/// the chest lies on, and the chest goes.
/// </summary>
public class TreasureChestController : SVTouchBehavior
{
	public delegate void RewardsAppliedHandler(Dictionary<string, int> rewardMap, string mapChunkName);

	public static event RewardsAppliedHandler OnRewardsApplied;

	/// <summary>Raised when this chest is opened.</summary>
	public event System.Action TreasureChestOpened;

	/// <summary>Seconds after it appears before the chest can be opened; negative for none.</summary>
	public float WaitTime = -1f;

	private float _age;

	public List<string> currencyIds = new List<string>();

	public List<int> currencyAmounts = new List<int>();

	/// <summary>The map chunk of the chest; its parent's name when unset.</summary>
	public string MapChunkName;

	private bool _opened;

	private void Update()
	{
		_age += Time.deltaTime;
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (_opened || !(gesture is SVTapEvent) || (WaitTime >= 0f && _age < WaitTime))
		{
			return false;
		}
		_opened = true;
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		for (int i = 0; i < currencyIds.Count && i < currencyAmounts.Count; i++)
		{
			if (currencyAmounts[i] <= 0)
			{
				continue;
			}
			int have;
			rewards.TryGetValue(currencyIds[i], out have);
			rewards[currencyIds[i]] = have + currencyAmounts[i];
		}
		int index = 0;
		foreach (KeyValuePair<string, int> reward in rewards)
		{
			SVUIManager.Instance.SprayDoobersForResource(reward.Key, reward.Value, 1, transform.position, 0f, index++);
		}
		string chunk = !string.IsNullOrEmpty(MapChunkName) ? MapChunkName : (transform.parent != null ? transform.parent.name : string.Empty);
		if (OnRewardsApplied != null)
		{
			OnRewardsApplied(rewards, chunk);
		}
		if (TreasureChestOpened != null)
		{
			TreasureChestOpened();
		}
		Destroy(gameObject);
		return true;
	}
}
