using System;
using System.Collections.Generic;

/// <summary>
/// The toaster over a locked land expansion: it is shown for one expansion (OnView is raised
/// then) and can buy the expansion, spending the parts it needs; parts the player lacks are
/// bought with the hard currency, each raising OnLandCrownBuyout. The buy is handed on through
/// the callback given to Setup.
/// </summary>
public class LandExpansionToaster : SVToaster
{
	public delegate void BuythroughCallback(ProtoLandExpansion expansion);

	/// <summary>Raised for each resource bought with the hard currency: currency, cost, expansion, resource.</summary>
	public static event Action<string, int, ProtoLandExpansion, string> OnLandCrownBuyout;

	/// <summary>Raised when the toaster is shown for an expansion.</summary>
	public static event Action<ProtoLandExpansion> OnView;

	private ProtoLandExpansion _expansion;

	private BuythroughCallback _callback;

	public void Setup(ProtoLandExpansion expansion, BuythroughCallback callback)
	{
		_expansion = expansion;
		_callback = callback;
		if (OnView != null)
		{
			OnView(expansion);
		}
	}

	/// <summary>The buy button: nothing happens below the unlock level or when the player cannot pay.</summary>
	public void OnBuyClicked()
	{
		if (_expansion == null || SVLevelManager.Instance.Level < _expansion.unlockLevel)
		{
			return;
		}
		int crownCost = 0;
		Dictionary<string, int> purchased = new Dictionary<string, int>();
		if (!InventoryHelper.DeductRequirements(_expansion.GetCostRequirements(), InventoryHelper.Currency, ref crownCost, purchased, "LandExpansion"))
		{
			return;
		}
		string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		foreach (KeyValuePair<string, int> resource in purchased)
		{
			if (OnLandCrownBuyout != null)
			{
				OnLandCrownBuyout(currency, ItemManager.Instance.GetItemCost(resource.Key, resource.Value), _expansion, resource.Key);
			}
		}
		Dismiss();
		if (_callback != null)
		{
			_callback(_expansion);
		}
	}
}
