using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item being made in a workshop: what, how many, how long it takes and when it started.
/// Once done, its reward is collected as doobers if the farm's storage has room.
/// </summary>
public class CraftingJob
{
	public string WorkshopName { get; private set; }
	public string RewardName { get; private set; }
	public int RewardCount { get; private set; }
	public int DurationSeconds { get; private set; }
	public int AccelerationCost { get; private set; }
	public CraftingJobState State { get; set; }
	public long StartTime { get; set; }

	public long FinishTime
	{
		get { return StartTime + DurationSeconds; }
	}

	public DooberBatch dooberBatch
	{
		get
		{
			DooberBatch batch = new DooberBatch();
			batch.Add(RewardName, RewardCount);
			return batch;
		}
	}

	public CraftingJob(string workshopName, string rewardName, int rewardCount, int durationSeconds, int accelerationCost)
	{
		WorkshopName = workshopName;
		RewardName = rewardName;
		RewardCount = rewardCount;
		DurationSeconds = durationSeconds;
		AccelerationCost = accelerationCost;
		State = CraftingJobState.Idle;
	}

	public CraftingJob(Dictionary<string, object> saved)
	{
		WorkshopName = saved.GetOrDefault<string>("w", null);
		RewardName = saved.GetOrDefault<string>("r", null);
		RewardCount = saved.GetOrDefault("c", 0);
		DurationSeconds = saved.GetOrDefault("d", 0);
		AccelerationCost = saved.GetOrDefault("a", 0);
		State = (CraftingJobState)saved.GetOrDefault("s", (int)CraftingJobState.Idle);
		StartTime = saved.GetOrDefault<long>("t", 0);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("w", WorkshopName);
		data.Add("r", RewardName);
		data.Add("c", RewardCount);
		data.Add("d", DurationSeconds);
		data.Add("a", AccelerationCost);
		data.Add("s", (int)State);
		data.Add("t", StartTime);
		return data;
	}

	/// <summary>
	/// Whether the reward fits in the farm's storage; when it does not and showOutOfStorage is
	/// set, the player is told which building is full.
	/// </summary>
	public bool CanDooberReward(bool showOutOfStorage)
	{
		if (State != CraftingJobState.Done)
		{
			return false;
		}
		if (FarmStorageManager.Instance == null)
		{
			return true;
		}
		StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(RewardName, RewardCount);
		if (!result.success && showOutOfStorage)
		{
			FarmStorageManager.ShowUpgradeDialog(result);
		}
		return result.success;
	}

	public void DooberReward(Vector3 worldPosition, Vector3 screenPosition, string reason)
	{
		Dictionary<string, int> rewardToCount;
		dooberBatch.PeekDoobers(true, new object[] { RewardName, WorkshopName }, out rewardToCount);
		int index = 0;
		foreach (KeyValuePair<string, int> reward in rewardToCount)
		{
			UIHelper.DooberReward(reward.Key, reward.Value, screenPosition, index++, false, false, reward.Value > RewardCount, false, false, false, 0f, reason);
		}
	}
}
