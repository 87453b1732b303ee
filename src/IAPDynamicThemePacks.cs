using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class IAPDynamicThemePacks : MonoBehaviour, IUserBlobCallbacks2
{
	public static IAPDynamicThemePacks Instance;

	private const int maxPriceBucket = 8;

	private List<RotationState> _rotationStates = new List<RotationState>();

	/// <summary>
	/// Per-group rotation record. A rotation is Timer seconds of visibility followed by Cooldown
	/// seconds hidden, and the pack expires for good once the rotation number passes Frequency.
	/// </summary>
	private class RotationState
	{
		public IAPDynamicGroup ThemePackGroup;
		public ProtoInAppPurchase ThemePack;
		public int PriceBucket;
		public bool Purchased;
		public bool TeaserDismissed;

		private int _rotationNumber;
		public int RotationNumber { get { return _rotationNumber; } }

		private long _startRotationTime;

		public RotationState(IAPDynamicGroup gg)
		{
			ThemePackGroup = gg;
			ThemePack = gg.iaps.FirstOrDefault();
		}

		/// <summary>
		/// Frequency is at least 1, so rotation 0 through Frequency are live and ForceExpire's
		/// Frequency + 1 always counts as expired.
		/// </summary>
		public bool IsExpired()
		{
			int themePackFrequency = IAPDynamicThemePacks.ThemePack_Frequency();
			return _rotationNumber > themePackFrequency;
		}

		/// <summary>
		/// True only on the final rotation, e.g. Frequency 3 means rotation 3 is the last chance.
		/// </summary>
		public bool IsLastChance()
		{
			int themePackFrequency = IAPDynamicThemePacks.ThemePack_Frequency();
			return _rotationNumber == themePackFrequency;
		}

		public int GetSecondsRemaining()
		{
			if (!IsExpired())
			{
				var expireSeconds = _startRotationTime + IAPDynamicThemePacks.ThemePack_Timer();
				// Clamped at 0 because during cooldown the expiry time is already past while the
				// rotation is not yet expired.
				return Mathf.Max(0, (int)SVTime.SecondsUntil(expireSeconds));
			}
			return 0;
		}

		/// <summary>
		/// False during cooldown as well as after expiry, so a pack drops off the store between
		/// rotations.
		/// </summary>
		public bool IsActive()
		{
			if (!IsExpired())
			{
				var expireSeconds = _startRotationTime + IAPDynamicThemePacks.ThemePack_Timer();
				var nowSeconds = SVTime.CurrentUnix();

				if (nowSeconds < expireSeconds)
				{
					return true;
				}
			}
			return false;
		}

		public void ForceExpire()
		{
			// One past Frequency so IsExpired holds whatever Frequency is set to later.
			_rotationNumber = IAPDynamicThemePacks.ThemePack_Frequency() + 1;
			SVGameManager.RequestSaveUserBlob();
		}

		public void OnPurchase()
		{
			Purchased = true;
			ForceExpire();
		}

		/// <summary>
		/// Only an unexpired rotation advances, so an expired or purchased pack keeps its count and
		/// start time.
		/// </summary>
		private void EndRotation()
		{
			if (!IsExpired())
			{
				_rotationNumber++;
				_startRotationTime = SVTime.CurrentUnix();

				int themePackFrequency = IAPDynamicThemePacks.ThemePack_Frequency();
				// On the rotation before the last chance the price drops one bucket, but never
				// below one under the spend-based bucket or below 1. With a spend bucket of 4 and
				// a current bucket of 5, it becomes 4.
				if (_rotationNumber == themePackFrequency - 1)
				{
					int lastPurchased = IAPDynamicThemePacks.GetPriceBucket();
					int newPrice = Mathf.Max(lastPurchased - 1, 1);
					if (PriceBucket > newPrice)
					{
						SetPricing(PriceBucket - 1);
					}
				}

				SVGameManager.RequestSaveUserBlob();
			}
		}

		public void UpdateRotation(bool forceUpdate = false)
		{
			int currentBucket = PriceBucket;

			// An empty last-seen list is treated as a forced update, so pricing is recomputed from
			// current spend.
			if (IAPManager.Instance.GetLastSeenDynamicThemePacks().Count == 0)
			{
				forceUpdate = true;
			}

			if (forceUpdate)
			{
				currentBucket = IAPDynamicThemePacks.GetPriceBucket();
			}

			// Start a new rotation if there isn't one
			if (_startRotationTime == 0 || forceUpdate)
			{
				SetPricing(IAPDynamicThemePacks.Instance.GetAdjustedPriceBucket(RotationNumber, currentBucket));
				_startRotationTime = SVTime.CurrentUnix();
				SVGameManager.RequestSaveUserBlob();
			}

			// The next rotation begins only after the visible timer and the cooldown have both
			// elapsed.
			var expireTime = _startRotationTime + IAPDynamicThemePacks.ThemePack_Timer() + IAPDynamicThemePacks.ThemePack_Cooldown();
			var now = SVTime.CurrentUnix();

			// If the timer has expired, advance to the next rotation
			if (now >= expireTime)
			{
				EndRotation();
			}
		}

		private bool SetPricing(int priceBucket)
		{
			// The clamped local shadows the field, so FindPricing gets a value in 1..8 while the
			// stored PriceBucket keeps the raw argument.
			int PriceBucket = Mathf.Clamp(priceBucket, 1, maxPriceBucket);
			int discount = IAPDynamicThemePacks.ThemePack_Discount();
			this.PriceBucket = priceBucket;
			ThemePack = ThemePackGroup.FindPricing(PriceBucket, discount);

			return true;
		}

		public BlobSaveDictionary GetBlobDataToSave()
		{
			var d = new BlobSaveDictionary();

			// Zero fields and false flags are left out, and restore falls back to the current
			// defaults for them.
			if (_rotationNumber != 0)
			{
				d.Add("rn", _rotationNumber);
			}

			d.Add("st", _startRotationTime);
			d.Add("pb", PriceBucket);

			if (TeaserDismissed)
			{
				d.Add("td", TeaserDismissed);
			}

			if (Purchased)
			{
				d.Add("pu", Purchased);
			}

			return d;
		}

		public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
		{
			_rotationNumber = membersAndValues.GetOrDefault("rn", _rotationNumber);
			_startRotationTime = membersAndValues.GetOrDefault("st", _startRotationTime);
			PriceBucket = membersAndValues.GetOrDefault("pb", PriceBucket);
			TeaserDismissed = membersAndValues.GetOrDefault("td", TeaserDismissed);
			Purchased = membersAndValues.GetOrDefault("pu", Purchased);

			// Re-derives ThemePack from the restored bucket, because only the bucket number is
			// saved.
			SetPricing(PriceBucket);
		}
	}
    
	/// <summary>
	/// Instance is set at construction so statics and RotationState can reach it before Awake.
	/// Awake sets it again for the live instance, and OnDestroy clears it only if it still points
	/// to the destroyed instance.
	/// </summary>
	public IAPDynamicThemePacks()
	{
		Instance = this;
	}

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		InitRotationStates();
	}

	void Start()
	{
		// Hook into purchased events.
		Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful += HandlePurchaseSuccessful;

		// Hook into Level up
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		SVLevelManager.LevelUp += OnLevelUp;
	}

	void OnDestroy()
	{
		// Remove purchased event hook 
		Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful -= HandlePurchaseSuccessful;

		// Remove Level Up Hook
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		SVLevelManager.LevelUp -= OnLevelUp;

		if (ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Trace(string format, params object[] args)
	{
	}

	/// <summary>
	/// When this setting evaluates false, GetActiveThemePacks returns nothing and no rotation
	/// advances.
	/// </summary>
	public static bool IsPhase2Enabled()
	{
		return ProtoExpressionExtensions.EvaluateOrDefault(SVProtoDatabase.GetSetting("Buypage_Phase2ThemePacks_OnOff").expressionValue, false);
	}

	public static bool IsDynamicThemePack(ProtoInAppPurchase iap)
	{
		return iap != null && iap.cardType == IAPCardType.ThemePack && !string.IsNullOrEmpty(iap.dynamicGroup);
	}

	private RotationState GetRotationState(string themePackGroup)
	{
		return _rotationStates.Find(x => x.ThemePackGroup.groupName == themePackGroup);
	}

	private RotationState GetRotationState(ProtoInAppPurchase iap)
	{
		return GetRotationState(iap.dynamicGroup);
	}

	private void InitRotationStates()
	{
		var dynamicGroups = IAPDynamicGroup.FindGroups(IAPCardType.ThemePack);

		foreach (var group in dynamicGroups)
		{
			var rotationState = new RotationState(group);
			_rotationStates.Add(rotationState);
		}

		// need the theme packs sorted in reverse order of unlock level, this way we can get the
		// highest priority theme pack based on teasers, the new ones, etc and it will still 
		// show the first item in our lists sorted by unlock level
		_rotationStates.Sort((a, b) => b.ThemePack.levelUnlock.CompareTo(a.ThemePack.levelUnlock));
	}

	private bool AboutToLevelUp()
	{
		// Treats the player as about to level up at 90% progress or more.
		if (SVLevelManager.Instance.LevelProgress >= 0.9f)
		{
			return true;
		}
		return false;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		//check if xp changed
		if (itemName == "xp")
		{
			//refresh the inbox when we're about to level up
			if (AboutToLevelUp())
			{
				SocialCenterCacheManager.Instance.CheckUpdateInboxList();
			}
		}
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
	}

	private void HandlePurchaseSuccessful(string itemCode, ProtoInAppPurchase iap)
	{
		if (IsDynamicThemePack(iap))
		{
			var rs = GetRotationState(iap);
			if (rs != null)
			{
				rs.OnPurchase();
			}
		}

		// Update all the theme pack rotations
		GetActiveThemePacks(true);
	}

	public static int ThemePack_Discount()
	{
		return (int)SVProtoDatabase.GetSetting("BuyPage_ThemePack_Discount");
	}

	public static int ThemePack_Frequency()
	{
		var frequency = (int)SVProtoDatabase.GetSetting("BuyPage_ThemePack_Frequency");
		return Mathf.Max(frequency, 1);
	}

	public static int ThemePack_Timer()
	{
		return (int)SVProtoDatabase.GetSetting("BuyPage_ThemePack_Timer");
	}

	public static int ThemePack_Cooldown()
	{
		return (int)SVProtoDatabase.GetSetting("BuyPage_ThemePack_Cooldown");
	}

	/// <summary>
	/// Maps average spend to buckets 1..8. Spend of 0 or less gives 1, 15 gives 3, 75 gives 7, and
	/// anything above 80 gives 8. Returns 1 when no tracker exists.
	/// </summary>
	public static int GetPriceBucket()
	{
		int priceBucket = 1;
		if (PlayerPurchaseTracker.Instance != null)
		{
			// evaluate player avg spend and determine price bucket
			float avgSpend = PlayerPurchaseTracker.Instance.getAvgSpent();
			float[] spend = { 0.0f, 10.0f, 20.0f, 40.0f, 60.0f, 70.0f, 80.0f };
			priceBucket = maxPriceBucket;
			for (int i = 0; i < spend.Length; i++)
			{
				if (avgSpend <= spend[i])
				{
					priceBucket = i + 1;
					break;
				}
			}
		}
		return priceBucket;
	}

	/// <summary>
	/// The result always stays within one bucket of priceBucket, clamped to 1..8. History from the
	/// most recently expired pack moves it up after 2 purchases in the last 2 expired rotations,
	/// keeps it after a purchase in the last 3, and moves it down otherwise.
	/// </summary>
	public int GetAdjustedPriceBucket(int rotationNumber, int priceBucket)
	{
		int newBucket = priceBucket;
		int minBucket = Mathf.Max(priceBucket - 1, 1);
		int top = Mathf.Min(priceBucket + 1, maxPriceBucket);

		RotationState previousPack = GetLastThemePack();
		if (previousPack != null)
		{
			if (GetNumPurchased(2) == 2)
			{
				newBucket = previousPack.PriceBucket + 1;
			}
			else if (GetNumPurchased(3) >= 1)
			{
				newBucket = previousPack.PriceBucket;
			}
			else
			{
				newBucket = previousPack.PriceBucket - 1;
			}
		}
		else
		{
			int frequency = ThemePack_Frequency();
			if (rotationNumber >= frequency - 1 && priceBucket > minBucket)
			{
				newBucket--;
			}
		}

		newBucket = Mathf.Clamp(newBucket, minBucket, top);
		return newBucket;
	}

	private int GetNumPurchased(int lastNum)
	{
		int numPurchased = 0;
		int numExpired = 0;

		// Loop through the expired items and count the number of purchases moving
		// backward through the list until we reach the end or run out of expired
		// items. The analytics person wants to know how many purchases have occurred
		// over the last n consecutive rotations.
		for (int i = _rotationStates.Count - 1; i >= 0; --i)
		{
			var rotationState = _rotationStates[i];

			if (rotationState != null && rotationState.IsExpired())
			{
				if (rotationState.Purchased)
					++numPurchased;

				if (++numExpired >= lastNum)
					break;
			}
		}

		return numPurchased;
	}

	private RotationState GetLastThemePack()
	{
		// Return the first expired theme pack.
		for (int i = _rotationStates.Count - 1; i >= 0; --i)
		{
			var rotationState = _rotationStates[i];

			if (rotationState != null && rotationState.IsExpired())
				return rotationState;
		}

		return null;
	}

	private List<ProtoInAppPurchase> GetUnlockedThemePacks(int playerLevel)
	{
		var result = new List<ProtoInAppPurchase>();

		foreach (var rs in _rotationStates)
		{
			var iap = rs.ThemePack;

			if (IAPManager.Instance.MeetsRequirements(iap, playerLevel))
			{
				result.Add(iap);
			}
		}

		return result;
	}

	public List<ProtoInAppPurchase> GetTeasers()
	{
		var result = new List<ProtoInAppPurchase>();

		// Always show teasers if player is about to level up
		// Regardless if player is already able to see one or more of them
		if (AboutToLevelUp())
		{
			List<ProtoInAppPurchase> ThemePacks = new List<ProtoInAppPurchase>();
			foreach (var rs in _rotationStates)
			{
				var iap = rs.ThemePack;
				ThemePacks.Add(iap);
			}

			// Only packs that unlock at exactly the next level are teased, and only until
			// dismissed.
			int playerLevelp1 = SVLevelManager.Instance.Level + 1;
			// Show all theme packs that are going to be unlocked
			foreach (var iap in ThemePacks)
			{
				if (iap.levelUnlock == playerLevelp1)
				{
					var rs = GetRotationState(iap);
					if (rs != null && !rs.TeaserDismissed)
					{
						result.Add(iap);
					}
				}
			}
		}

		return result;
	}

	public void DismissTeaser(ProtoInAppPurchase iap)
	{
		if (IsDynamicThemePack(iap))
		{
			var rs = GetRotationState(iap);
			if (rs != null)
			{
				// The dismissal is saved only with the next blob save that something else
				// requests.
				rs.TeaserDismissed = true;
			}
		}
	}

	public List<ProtoInAppPurchase> GetActiveThemePacks(bool forceUpdateRot = false)
	{
		var result = new List<ProtoInAppPurchase>();
		if (!IsPhase2Enabled())
		{
			return result;
		}
		
		// Level 0 is passed as the player level, and MeetsRequirements decides what that means.
		var unlocked = GetUnlockedThemePacks(0);

		foreach (var iap in unlocked)
		{
			
			var rs = GetRotationState(iap);
			if (rs != null)
			{
				rs.UpdateRotation(forceUpdateRot);

				if (rs.IsActive())
				{
					result.Add(iap);
				}
			}
		}

		// At most two packs show at once. The ones past the first two in sort order are
		// force-expired for good, not just hidden.
		if (result.Count > 2)
		{
			// we shouldn't have more than 2 theme packs but just in case force others to expire
			for(int i = 2; i < result.Count; i++)
			{
				var iap = result[i];
				var rs = GetRotationState(iap);
				if(rs != null)
				{
					rs.ForceExpire();
				}
			}
			result = result.Take(2).ToList();
		}

		// Update the last-seen list if it's empty or an update is forced.
		if (IAPManager.Instance.GetLastSeenDynamicThemePacks().Count == 0 || forceUpdateRot)
		{
			IAPManager.Instance.UpdateLastSeenDynamicThemePacks(result);
		}

		return result;
	}

	public bool IsThemePackActive(ProtoInAppPurchase iap)
	{
		var rs = GetRotationState(iap);
		if (rs != null)
		{
			return rs.IsActive();
		}
		return false;
	}

	public int GetSecondsRemainingForThemePack(ProtoInAppPurchase iap)
	{
		var rs = GetRotationState(iap);
		if (rs != null)
		{
			return rs.GetSecondsRemaining();
		}
		return 0;
	}

	public bool IsLastChance(ProtoInAppPurchase iap)
	{
		if (IsDynamicThemePack(iap))
		{
			var rs = GetRotationState(iap);
			if (rs != null && rs.IsLastChance())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// IUserBlobCallbacksBase implementation.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		var root = new BlobSaveDictionary();

		var dynamicThemePacksSave = new BlobSaveDictionary();
		root.Add("rs", dynamicThemePacksSave);

		foreach (var rs in _rotationStates)
		{
			var stateSave = rs.GetBlobDataToSave();
			dynamicThemePacksSave.Add(rs.ThemePackGroup.groupName, stateSave);
		}

		return root;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		var dynamicThemePacksSave = WellezoUtil.GetDictionary(membersAndValues, "rs");
		if (dynamicThemePacksSave != null)
		{
			// Groups in the save that no longer exist are skipped. New groups keep their fresh
			// state.
			foreach (var gg in dynamicThemePacksSave)
			{
				var rotationState = GetRotationState(gg.Key);
				if (rotationState != null)
				{
					rotationState.RestoreFromBlobData(gg.Value as Dictionary<string, object>);
				}
			}
		}
	}
}
