using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// This is the generic toaster that shows up when player clicks on an locked explorer.
/// </summary>
public class GenericLockedPanelPOI : ViewModelBase
{
	private ProtoLandExpansion _expansion;
	private LandExpansionToaster.BuythroughCallback _callback;

	public AttachAndAnimate headIconAttachAndAnimate;

	private string _lockedDescription;
	private ProtoHero _hero;

	private int _descriptionIndex;
	private string _descriptionId;

	/// <summary>
	/// This function will setup the data binder and properties for this class
	/// This is also the main function for showing the required UI elements
	/// </summary>
	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback, string descriptionId = null)
	{
		// The panel is activated before bindings are refreshed so the notifications below reach
		// live widgets.
		gameObject.SetActive(true);

		_expansion = expansion;
		_callback = callback;

		// Setup the hero from the expansion custom icon
		string heroKey = _expansion.customIcon;
		// The hero is looked up by the expansion's custom icon key; HeroToken and HeroDescription
		// read _hero without a null check, so this key must name a ProtoHero.
		_hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroKey);

		//HERO
		headIconAttachAndAnimate.PrefabPath = _hero.visualHeadUI;

		// Setup the description out
		_descriptionIndex = 1;
		// The base id is stored because OnDescriptionClick builds follow-up keys from it as id +
		// "_" + index.
		_descriptionId = descriptionId;
		_lockedDescription = ZLoc.T2("Dialogs", _descriptionId, new object[]
			{
				"level", _expansion.unlockLevel
			});

		Initialize();
		NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// The event handler for clicking on "Explore" button.
	/// </summary>
	public void OnExploreClick()
	{
		// A coin shortfall is reported first; when coins suffice but the level is too low, the
		// click does nothing.
		if (!this.CurrencyRequirementMet)
		{
			SVEngineNotifications.RaiseNeedMoreSoftCurrency("LandExpansion", "Coins", this.CoinCost);
		}
		else if (this.CurrencyRequirementMet && this.LevelRequirementMet)
		{
			// Dialogs are closed before the callback so anything the callback opens is not closed
			// with them.
			SVUIManager.Instance.CloseAllDialogs();
			_callback(_expansion);
		}
	}

	public void OnDescriptionClick()
	{
		// Each click advances to the next page, from id_2 to id_3 and so on, and wraps to the base
		// id at the first missing key.
		_descriptionIndex++;
		if (ZLoc.Exists("Dialogs", _descriptionId + "_" + _descriptionIndex))
		{
			this._lockedDescription = ZLoc.T2("Dialogs", _descriptionId + "_" + _descriptionIndex, new object[]
			{
				"level", _expansion.unlockLevel
			});
		}
		else
		{
			// Resetting to 1 makes the next click try id_2 again, so the pages cycle base, _2, _3
			// and back to base.
			_descriptionIndex = 1;
			this._lockedDescription = ZLoc.T2("Dialogs", _descriptionId, new object[]
			{
				"level", _expansion.unlockLevel
			});
		}

		this.NotifyPropertyChanged("LockedDescription");
	}

	public bool AllRequirementsMet
	{
		get
		{
			return this.CurrencyRequirementMet && this.LevelRequirementMet;
		}
	}

	public bool CurrencyRequirementMet
	{
		get
		{
			// Equal amounts pass; cost 100 with 100 coins meets the requirement.
			return this.CoinCost <= this.CurrentCoins;
		}
	}

	public int CoinCost
	{
		get
		{ 
			// With no expansion set the cost is 0, so the currency check passes.
			return _expansion == null ? 0 : _expansion.unlockCoins;
		}
	}

	public int CurrentCoins
	{
		get
		{
			return InventoryHelper.Currency.GetCount((string)SVProtoDatabase.GetSetting("SoftCostCurrency"));
		}
	}

	public bool LevelRequirementMet
	{
		get
		{
			return this.UnlockLevel <= this.CurrentLevel;
		}
	}

	public int UnlockLevel
	{
		get
		{
			return _expansion == null ? 0 : _expansion.unlockLevel;
		}
	}

	public int CurrentLevel
	{
		get
		{
			return SVLevelManager.Instance.Level;
		}
	}

	public string ExplorerIcon
	{
		get
		{
			return _expansion == null ? string.Empty : _expansion.customIcon;
		}
	}

	public string POIIcon
	{
		get
		{
			// This uses the expansion's hero field, while ExplorerIcon and the hero lookup in
			// Setup use customIcon.
			return _expansion == null ? string.Empty : _expansion.hero + "_icon";
		}
	}

	public string LockedDescription
	{
		get
		{
			return _lockedDescription;
		}
	}

	public ILocalizerToken HeroToken
	{
		get
		{
			return _hero.GetItemNameToken();
		}
	}

	public string HeroDescription
	{
		get
		{
			return _hero.GetItemDescription();
		}
	}

}
