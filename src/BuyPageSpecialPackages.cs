/*
 * Builds the three-slot special offers grid on a buy page and keeps it current. Initialize decides
 * once whether dynamic theme packs need a forced refresh, then PopulateGrid asks SelectPackages to
 * fill _iapToShow and rebuilds the card objects from it. Two coroutines call PopulateGrid again:
 * one when the static theme pack period changes, one when the active dynamic packs differ from the
 * shown ones. _popularOffers keeps the plain hard-currency offers, so a slot whose current static
 * theme pack was already bought falls back to the popular offer at the same index, in both
 * PopulateGrid and GetCardIndex.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuyPageSpecialPackages : ViewModelBase
{
	/// <summary>
	/// Set only in Initialize and passed to every later GetActiveThemePacks call in SelectPackages,
	/// so it also applies to rebuilds made by the coroutines.
	/// </summary>
	private bool _doForceUpdate;

	private ProtoInAppPurchase[] _popularOffers;

	/// <summary>
	/// A copy of _popularOffers, so overwriting slots here leaves the fallback offers intact.
	/// </summary>
	private ProtoInAppPurchase[] _iapToShow;

	public UIGrid OfferGrid;

	public GameObject PopularCard;

	public GameObject StarterPackCard;

	public GameObject StaticThemePackCard;

	public GameObject DynamicThemePackCard;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		List<string> lastSeenDynamicThemePacks = IAPManager.Instance.GetLastSeenDynamicThemePacks();
		List<string> list = IAPDynamicThemePacks.Instance.GetActiveThemePacks().Select((ProtoInAppPurchase x) => x.id).ToList();
		// A refresh is forced if any active pack id is missing from the last-seen list, e.g.
		// active {A, B} with last seen {A} sets the flag because of B.
		if (list.Count > 0)
		{
			foreach (string item in list)
			{
				if (!lastSeenDynamicThemePacks.Contains(item))
				{
					_doForceUpdate = true;
					break;
				}
			}
		}
		PopulateGrid();
		StartCoroutine(MonitorStaticThemePack());
		StartCoroutine(MonitorDynamicThemePacks());
	}

	private void SelectPackages()
	{
		List<ProtoInAppPurchase> activeThemePacks = IAPDynamicThemePacks.Instance.GetActiveThemePacks(_doForceUpdate);
		_popularOffers = IAPManager.GetPackages(IAPPageCurrencyType.HardCurrency, true).ToArray();
		_iapToShow = _popularOffers.ToArray();
		// Slots are only rearranged when there are exactly three popular offers; any other count
		// is shown as is.
		if (_iapToShow.Length != 3)
		{
			return;
		}
		// A zero timestamp is treated as no earlier purchase: the starter pack goes in the middle,
		// and the first two packages from the setting flank it only when both the starter pack and
		// at least two packages exist.
		if (PlayerPurchaseTracker.Instance.getLastTransactionTimestamp() == 0L)
		{
			ProtoInAppPurchase starterPack = IAPManager.GetStarterPack();
			if (starterPack != null)
			{
				_iapToShow[1] = starterPack;
			}
			List<ProtoInAppPurchase> packages = GetPackages("Buypage_Specials_NonPayer");
			if (packages.Count >= 2 && starterPack != null)
			{
				_iapToShow[0] = packages[0];
				_iapToShow[2] = packages[1];
			}
		}
		else
		{
			// For payers, the current static theme pack takes the middle slot; otherwise the first
			// active dynamic pack is taken out of the list and put there.
			ProtoInAppPurchase currentThemePack = IAPStaticThemePack.GetCurrentThemePack();
			if (currentThemePack != null)
			{
				_iapToShow[1] = currentThemePack;
			}
			else if (activeThemePacks.Count > 0)
			{
				_iapToShow[1] = activeThemePacks[0];
				activeThemePacks.RemoveAt(0);
			}
		}
		// Remaining dynamic packs fill the right slot, then the left slot, and may overwrite the
		// non-payer flanking packages. With exactly two left they are reversed first: [X, Y]
		// becomes [Y, X], so Y goes right and X goes left.
		if (activeThemePacks.Count == 2)
		{
			activeThemePacks.Reverse();
		}
		if (activeThemePacks.Count > 0)
		{
			_iapToShow[2] = activeThemePacks[0];
			activeThemePacks.RemoveAt(0);
		}
		if (activeThemePacks.Count > 0)
		{
			_iapToShow[0] = activeThemePacks[0];
			activeThemePacks.RemoveAt(0);
		}
	}

	private void PopulateGrid()
	{
		SelectPackages();
		// Unity destroys objects at the end of the frame, so detaching each child first is what
		// makes childCount drop and lets this loop end.
		while (OfferGrid.transform.childCount > 0)
		{
			Transform child = OfferGrid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
		int num = 0;
		ProtoInAppPurchase[] iapToShow = _iapToShow;
		foreach (ProtoInAppPurchase protoInAppPurchase in iapToShow)
		{
			GameObject original = PopularCard;
			if (protoInAppPurchase.cardType == IAPCardType.StarterPack)
			{
				original = StarterPackCard;
			}
			else if (protoInAppPurchase.cardType == IAPCardType.ThemePack)
			{
				original = ((!IAPStaticThemePack.IsStaticThemePack(protoInAppPurchase)) ? DynamicThemePackCard : StaticThemePackCard);
			}
			ProtoInAppPurchase iap = protoInAppPurchase;
			// An already bought current static pack is shown as the popular offer at the same
			// index on a plain popular card.
			if (protoInAppPurchase == IAPStaticThemePack.GetCurrentThemePack() && IAPStaticThemePack.HasAlreadyPurchasedThemePack())
			{
				iap = _popularOffers[num];
				original = PopularCard;
			}
			GameObject gameObject3 = NGUITools.AddChild(OfferGrid.gameObject, original);
			if (gameObject3 != null)
			{
				BuyPageCard component = gameObject3.GetComponent<BuyPageCard>();
				if (component != null)
				{
					component.Initialize(this, iap);
				}
				// Raised once for each card that was created, using the package actually shown.
				IAPManager.RaiseViewPackage(iap);
			}
			num++;
		}
		OfferGrid.Reposition();
	}

	[Unbindable]
	public int GetNumCards()
	{
		return _iapToShow.Length;
	}

	/// <summary>
	/// Applies the same bought-static-pack substitution as PopulateGrid, so indices match the
	/// visible cards; returns the array length when no slot matches.
	/// </summary>
	public int GetCardIndex(ProtoInAppPurchase iap)
	{
		int num = 0;
		ProtoInAppPurchase[] iapToShow = _iapToShow;
		foreach (ProtoInAppPurchase protoInAppPurchase in iapToShow)
		{
			ProtoInAppPurchase protoInAppPurchase2 = protoInAppPurchase;
			if (protoInAppPurchase == IAPStaticThemePack.GetCurrentThemePack() && IAPStaticThemePack.HasAlreadyPurchasedThemePack())
			{
				protoInAppPurchase2 = _popularOffers[num];
			}
			if (protoInAppPurchase2 == iap)
			{
				break;
			}
			num++;
		}
		return num;
	}

	private IEnumerator MonitorStaticThemePack()
	{
		// Waits until the current pack's time runs out (at least 0.1 s, so 0 remaining waits 0.1
		// s), rebuilds only if the period number changed, and stops once there is no current pack.
		int lastPeriod = IAPStaticThemePack.GetPeriodNumber();
		while (IAPStaticThemePack.GetCurrentThemePack() != null)
		{
			int seconds = IAPStaticThemePack.GetSecondsRemainingForCurrentThemePack();
			yield return new WaitForSeconds(Mathf.Max(0.1f, (float)seconds));
			int period = IAPStaticThemePack.GetPeriodNumber();
			if (period != lastPeriod)
			{
				lastPeriod = period;
				PopulateGrid();
			}
		}
	}

	private IEnumerator MonitorDynamicThemePacks()
	{
		// Polls every half second and rebuilds if a shown dynamic pack is no longer active or an
		// active one is not shown.
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			bool changed = false;
			List<ProtoInAppPurchase> dynamicThemePacks = IAPDynamicThemePacks.Instance.GetActiveThemePacks();
			ProtoInAppPurchase[] iapToShow = _iapToShow;
			foreach (ProtoInAppPurchase iap in iapToShow)
			{
				if (IAPDynamicThemePacks.IsDynamicThemePack(iap) && !dynamicThemePacks.Contains(iap))
				{
					changed = true;
					break;
				}
			}
			if (!changed)
			{
				foreach (ProtoInAppPurchase item in dynamicThemePacks)
				{
					if (!_iapToShow.Contains(item))
					{
						changed = true;
						break;
					}
				}
			}
			if (changed)
			{
				PopulateGrid();
			}
		}
	}

	/// <summary>
	/// Reads a comma-separated id list from a setting, e.g. "a,b", and keeps the packages in order,
	/// dropping ids with no data or failing MeetsRequirements; a null or empty setting gives an
	/// empty list.
	/// </summary>
	private List<ProtoInAppPurchase> GetPackages(string settingsName)
	{
		List<ProtoInAppPurchase> list = new List<ProtoInAppPurchase>(0);
		string text = (string)SVProtoDatabase.GetSetting(settingsName);
		string[] array = null;
		if (!string.IsNullOrEmpty(text))
		{
			array = text.Split(',');
		}
		string[] array2 = array ?? new string[0];
		foreach (string text2 in array2)
		{
			ProtoInAppPurchase dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(text2);
			if (dataByTypeAndId != null && IAPManager.Instance.MeetsRequirements(dataByTypeAndId, 0))
			{
				list.Add(dataByTypeAndId);
			}
		}
		return list;
	}

	private void Start()
	{
		// Covers the case where no parent view model initialized this component before Start.
		if (!IsInitialized)
		{
			Initialize(null, null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
