/*
 * Presents one reward of a milestone meter as a grid cell. Initialize takes a KeyValuePair holding
 * the reward and whether its milestone is met, plus the cell's grid index. The getters derive the
 * amount, icon, name token, tooltip key and mystery-box flag from these.
 */
using System.Collections.Generic;

public class CruiseShipMeterRewardCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 2;
	
	private int _gridIndex = 0;
	

	protected ItemReward _reward;
	protected bool _milestoneMet;
	
	protected ProtoInventoryItem _inventoryItem = null;

	public CruiseShipMeterRewardCellViewModel ()
	{
	}

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		// With fewer than two models or the wrong first model, Initialize returns before
		// base.Initialize and leaves _reward null.
		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is KeyValuePair<ItemReward, bool>))
		{
			return;
		}
		
		// This is an unboxing cast, so the second model must be a boxed int.
		_gridIndex = (int)(models[1]);
		
		KeyValuePair<ItemReward, bool> pair = (KeyValuePair<ItemReward, bool>)(models[0]);
		
		_reward = pair.Key;
		_milestoneMet = pair.Value;

		SVInventory currency = InventoryHelper.Currency;

		_inventoryItem = _reward.ProtoItem as ProtoInventoryItem;

		base.Initialize (parent, models);
	}

	public int RewardAmount
	{
		get
		{
			return _reward.Quantity;
		}
	}

	public int GridIndex
	{
		get
		{
			return _gridIndex;
		}
	}

	public bool IsRewardState
	{
		get
		{
			return CruiseShipManager.Instance.GetState() is CruiseShipRewardsState;
		}
	}

	public string SpriteName
	{
		get 
		{
			IProtoItem item = _reward.ProtoItem;	
			return (item != null) ? item.icon : string.Empty;
		}
	}

	public Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken ItemNameToken
	{
		get
		{
			if (_reward != null)
			{
				return _reward.NameToken;
			}
			return null;
		}
	}

	public string ItemHintKey
	{
		get
		{
			if (InCooldown)
			{
				// Chooses among four tooltip keys: cooldown selects the last-cruise variants, and
				// MilestoneAchieved selects Reached or NotReached.
				return MilestoneAchieved ? "CruiseShip_RewardTooltip_Reached_LastCruise" : "CruiseShip_RewardTooltip_NotReached_LastCruise";
			}

			return MilestoneAchieved ? "CruiseShip_RewardTooltip_Reached" : "CruiseShip_RewardTooltip_NotReached";
		}
	}

	public bool InCooldown
	{
		get
		{
			return (CruiseShipManager.Instance.GetStateName() == typeof(CruiseShipCooldownState).Name);
		}
	}

	public bool IsMysteryBox
	{
		get
		{
			// A reward is a mystery box when it is an inventory item with a non-empty prizeBoxId.
			return _inventoryItem != null ? !string.IsNullOrEmpty(_inventoryItem.prizeBoxId) : false;
		}
	}

	public bool MilestoneAchieved
	{
		get
		{
			return _milestoneMet;
		}
	}
}
