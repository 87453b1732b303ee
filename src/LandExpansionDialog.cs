using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of the land expansion part of the locked panel: what the expansion costs, the level
/// it needs, the rewards its loot table holds (a LandExpansionDialogCell each) and the buy button.
/// A tap on the button with too few coins asks for more; with the level and the costs met it closes
/// the dialogs and hands the expansion to the purchase callback.
/// </summary>
public class LandExpansionDialog : ViewModelBase
{
	public UILabel CostLabel;
	public UILabel LevelLabel;
	public UIGrid RewardGrid;
	public LandExpansionDialogCell RewardCellPrefab;
	public SVButtonCallDelegate BuyButton;

	private ProtoLandExpansion _expansion;
	private LandExpansionToaster.BuythroughCallback _callback;

	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback)
	{
		_expansion = expansion;
		_callback = callback;
		Initialize();
		if (CostLabel != null)
		{
			CostLabel.text = CoinCost.ToStringInvariant();
		}
		if (LevelLabel != null)
		{
			LevelLabel.text = UnlockLevel.ToStringInvariant();
		}
		if (RewardGrid != null && RewardCellPrefab != null)
		{
			foreach (KeyValuePair<string, int> reward in LootTableManager.Instance.GetPotentialRewards(new LootArgs(expansion.lootTableId)))
			{
				LandExpansionDialogCell cell = NGUITools.AddChild(RewardGrid.gameObject, RewardCellPrefab.gameObject).GetComponent<LandExpansionDialogCell>();
				cell.Setup(reward.Key, reward.Value);
			}
			RewardGrid.Reposition();
		}
		if (BuyButton != null)
		{
			BuyButton.OnActivateMethod = button => OnBuyClick();
		}
		NotifyAllPropertiesChanged();
	}

	public int CoinCost
	{
		get { return _expansion == null ? 0 : _expansion.unlockCoins; }
	}

	public int UnlockLevel
	{
		get { return _expansion == null ? 0 : _expansion.unlockLevel; }
	}

	public bool LevelRequirementMet
	{
		get { return UnlockLevel <= SVLevelManager.Instance.Level; }
	}

	public bool CostRequirementMet
	{
		get { return _expansion != null && InventoryHelper.CheckItems(LandExpansionManager.Instance.GetCosts(_expansion), InventoryHelper.Currency); }
	}

	public void OnBuyClick()
	{
		if (_expansion == null)
		{
			return;
		}
		if (InventoryHelper.Currency.GetCount(GameProtoDatabase.GetSoftCostCurrencyName()) < CoinCost)
		{
			SVEngineNotifications.RaiseNeedMoreSoftCurrency("LandExpansion", "Coins", CoinCost);
		}
		else if (LevelRequirementMet && CostRequirementMet)
		{
			SVUIManager.Instance.CloseAllDialogs();
			_callback(_expansion);
		}
	}
}
