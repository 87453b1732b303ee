using Legacy.Wellezo.Zdk;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks the weekly rotating theme pack and remembers which static theme packs were bought this
/// session; the period math uses Unix seconds.
/// </summary>
public sealed class IAPStaticThemePack : MonoBehaviour
{
	private static long ThemePackStartTime = 1483344000;
	/// <summary>
	/// Length of one theme pack period in seconds, so one period lasts 604800 seconds.
	/// </summary>
	private static int ThemePackCooldown = 604800; // 7 days
	/// <summary>
	/// Filled only from successful purchase events; nothing here clears it, so a pack bought once
	/// stays excluded from rotation.
	/// </summary>
	public static List<string> ThemePacksPurchased = new List<string>(0);

	private void Start()
	{
		GameMECOManager.PurchaseSuccessful += HandlePurchaseSuccessful;
	}

	private void OnDestroy()
	{
		GameMECOManager.PurchaseSuccessful -= HandlePurchaseSuccessful;
	}

	/// <summary>
	/// The Conditional attribute drops every call in non-editor builds, so arguments passed to
	/// Trace are not even evaluated there.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Trace(string format, params object[] args)
	{
	}

	/// <summary>
	/// Gets the period number from the given time stamp. If one is not provided, we use the current unix time.
	/// </summary>
	/// <returns>The period number.</returns>
	/// <param name="timestamp">Timestamp.</param>
	public static int GetPeriodNumber(long timestamp = 0)
	{
		// Zero means "now", so a stored timestamp of 0 can never name an early period; it always
		// resolves to the current one.
		if (timestamp == 0)
		{
			timestamp = SVTime.CurrentUnix();
		}

		long diff = timestamp - ThemePackStartTime;
		// The float division loses precision for large diffs, so a timestamp within a few seconds
		// of a period boundary may land in the neighbouring period. For example, diff 1209600
		// gives 2.0 and period 2.
		int ret = Mathf.FloorToInt((float)diff / ThemePackCooldown);
		// Timestamps before the start time clamp to period 0 instead of going negative, which
		// keeps the modulo index in GetCurrentThemePack non-negative.
		if (ret < 0) { ret = 0; }
		return ret;
	}

	private static long GetStartTime()
	{
		int period = GetPeriodNumber(0);
		// The period start is the epoch plus whole periods, so period 2 starts 1209600 seconds
		// after ThemePackStartTime.
		return ThemePackStartTime + (period * ThemePackCooldown);
	}

	public static int GetSecondsRemainingForCurrentThemePack()
	{
		long themePackEnd = GetStartTime() + ThemePackCooldown;
		// Clamped at zero so a period that has just rolled over never shows a negative countdown.
		return Mathf.Max(0, (int)SVTime.SecondsUntil((long)themePackEnd));
	}

	public static bool HasAlreadyPurchasedThemePack()
	{
		long lastPurchaseTimestamp = PlayerPurchaseTracker.Instance.GetLastTransactionTimestampByCategory("theme_packs");
		string purchaseItemCode = PlayerPurchaseTracker.Instance.getLastTransactionItemCode(PurchaseCategory.Package);
		// This is checked before the timestamp, so a last package whose code contains "dynamic"
		// always reports not purchased, even when a theme pack was bought in this period.
		if (purchaseItemCode.Contains("dynamic"))
		{
			//this has been influenced recently by EOS, exclude this active purchase from the check
			return false;
		}
		if (lastPurchaseTimestamp > 0)
		{
			// A purchase counts only when it falls in the same weekly period as now; one bought
			// last period no longer blocks.
			if (GetPeriodNumber(0) == GetPeriodNumber(lastPurchaseTimestamp))
			{
				return true;
			}
		}
		return false;
	}

	private static void HandlePurchaseSuccessful(string itemCode, ProtoInAppPurchase iap)
	{
		if (IsStaticThemePack(iap))
		{
			// The check avoids duplicate ids when the event fires more than once for the same
			// pack.
			if (!ThemePacksPurchased.Contains(iap.id))
			{
				ThemePacksPurchased.Add(iap.id);
			}
		}
	}

	private static bool AlreadyPurchased(ProtoInAppPurchase iap)
	{
		if (iap != null)
		{
			return ThemePacksPurchased.Contains(iap.id);
		}
		return false;
	}

	public static bool IsStaticThemePack(ProtoInAppPurchase iap)
	{
		if (iap != null)
		{
			if (iap.cardType == IAPCardType.ThemePack && iap.IsRecommended())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the static theme packs.
	/// </summary>
	/// <remarks>
	/// Currently it checks the flag "recommended" only, but in the future
	/// if needed this would be the place for complementing this flag.
	/// </remarks>
	/// <returns>The static theme packs.</returns>
	private static List<ProtoInAppPurchase> GetStaticThemePacks()
	{
		List<ProtoInAppPurchase> themePacks = new List<ProtoInAppPurchase>(0);
		// This uses the same filter as IsStaticThemePack; keep the two in step or counts and
		// events will disagree.
		foreach (ProtoInAppPurchase p in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
		{
			if (p.cardType == IAPCardType.ThemePack && p.IsRecommended())
			{
				themePacks.Add(p);
			}
		}

		return themePacks;
	}

	public static int NumThemePacksRemaining()
	{
		int ret = 0;
		List<ProtoInAppPurchase> allPacks = GetStaticThemePacks();
		for (int i = 0; i < allPacks.Count; ++i)
		{
			ProtoInAppPurchase iap = allPacks[i];
			if (IAPManager.Instance.MeetsRequirements(iap, 0) && !AlreadyPurchased(iap))
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Pick a theme pack to display given the set of packages that we can purchase.
	/// 
	/// Keep the last seen pack while it is still valid.
	/// Otherwise just do something simple with mod.
	/// </summary>
	/// <returns>The current theme pack.</returns>
	public static ProtoInAppPurchase GetCurrentThemePack()
	{
		// Returns null when the shop hides theme packs, so callers must handle a null pack.
		if (false == IAPManager.ShowThemePack()) { return null; }

		List<ProtoInAppPurchase> allPacks = GetStaticThemePacks();
		List<ProtoInAppPurchase> unpurchased = new List<ProtoInAppPurchase>();
		foreach (ProtoInAppPurchase iap in allPacks)
		{
			if (IAPManager.Instance.MeetsRequirements(iap, 0) && !AlreadyPurchased(iap))
			{
				unpurchased.Add(iap);
			}
		}

		int currentPeriod = GetPeriodNumber(0);
		long lastThemePeriodTs = IAPManager.Instance.GetLastSeenThemePeriodTs();
		int lastSeenThemePeriod = GetPeriodNumber(lastThemePeriodTs);
		string lastSeenPack = IAPManager.Instance.GetLastSeenThemePack();
		// The stored pack is reused only inside the same period and within one cooldown of the
		// last-seen timestamp. Refreshing that timestamp on every hit extends the window.
		if (currentPeriod == lastSeenThemePeriod && !string.IsNullOrEmpty(lastSeenPack) && SVTime.CurrentUnix() - lastThemePeriodTs < ThemePackCooldown)
		{
			// Player is still seeing the same pack...
			foreach (ProtoInAppPurchase iap in unpurchased)
			{
				if (iap.id == lastSeenPack)
				{
					IAPManager.Instance.SetLastSeenThemePeriodTs(SVTime.CurrentUnix());
					return iap;
				}
			}
		}
		if (unpurchased.Count > 0)
		{
			// This is a deterministic rotation. With 3 unpurchased packs, period 7 picks index 1.
			// The pick shifts when the unpurchased list shrinks.
			int modIndex = currentPeriod % unpurchased.Count;
			ProtoInAppPurchase currentPack = unpurchased[modIndex];
			return currentPack;
		}

		return null;
	}
	
}
