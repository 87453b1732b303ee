using System.Collections.Generic;

/// <summary>
/// One tournament buff reel: the reward it currently shows, what a spin costs (a first spin, then
/// a respin once a reward is showing) and which item counts as a free spin. The shown reward is
/// kept in the blob until the reel expires at the end of a tournament round.
/// </summary>
public class RewardReel
{
	private const string kRewardItemKey = "i";
	private const string kRewardAmountKey = "a";

	private readonly ProtoRewardReel _data;
	private string _rewardItemId;
	private int _rewardAmount;

	public RewardReel(ProtoRewardReel data)
	{
		_data = data;
	}

	private bool HasReward
	{
		get { return !string.IsNullOrEmpty(_rewardItemId); }
	}

	public bool IsItemFreeSpin(string id)
	{
		return _data != null && !string.IsNullOrEmpty(id) && id == _data.freeSpinItem;
	}

	/// <summary>True while the player holds at least one of the reel's free spin item.</summary>
	public bool HasFreeSpin()
	{
		return _data != null && !string.IsNullOrEmpty(_data.freeSpinItem) && InventoryHelper.Currency.GetCount(_data.freeSpinItem) > 0;
	}

	public int GetSpinPurchasePrice()
	{
		if (_data == null)
		{
			return 0;
		}
		return HasReward ? _data.respinCostAmount : _data.spinCostAmount;
	}

	/// <summary>The reward the reel shows now, a boost where the item is one; null when none.</summary>
	public BaseReward GetCurrentViewableRewardData()
	{
		if (!HasReward)
		{
			return null;
		}
		if (SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(_rewardItemId) != null)
		{
			return new BoostReward(_rewardItemId, _rewardAmount);
		}
		return new ItemReward(_rewardItemId, _rewardAmount);
	}

	public void ExpireReel()
	{
		_rewardItemId = null;
		_rewardAmount = 0;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveData = new BlobSaveDictionary();
		if (HasReward)
		{
			saveData.Add(kRewardItemKey, _rewardItemId);
			saveData.Add(kRewardAmountKey, _rewardAmount);
		}
		return saveData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> saveData)
	{
		if (saveData == null)
		{
			return;
		}
		_rewardItemId = saveData.GetOrDefault(kRewardItemKey, (string)null);
		_rewardAmount = saveData.GetOrDefault(kRewardAmountKey, 0);
	}
}
