using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using UnityEngine;

/// <summary>
/// Co-op social boosts: boosts the members share through the co-op market, and the boost bottles
/// the player buys from the boost shop (ProtoSocialBoostManager), each offer with its cooldown.
/// The time of each offer's last purchase is kept in the player's blob.
/// </summary>
public class SocialBoostManager : MonoBehaviour, IUserBlobCallbacks2
{
	public static SocialBoostManager Instance { get; private set; }

	public static event Action OnCoinBottlePurchased;

	private readonly Dictionary<string, long> _lastBuyTimes = new Dictionary<string, long>();

	private static ProtoSocialBoostManager Data
	{
		get { return SVProtoDatabase.GetDataByType<ProtoSocialBoostManager>().Values.FirstOrDefault(); }
	}

	/// <summary>The boost shop exists in the content.</summary>
	public static bool IsFeatureOn()
	{
		return Data != null;
	}

	/// <summary>Social boosts run for a player in a co-op while the feature is on.</summary>
	public static bool isSocialBoostOptOn()
	{
		return IsFeatureOn() && AllianceManager.InAlliance;
	}

	/// <summary>The shop's offer paid in soft currency (the coin bottle); null if there is none.</summary>
	public SocialBoostBuyOffer coinBuyOffer
	{
		get
		{
			ProtoSocialBoostManager data = Data;
			string softCurrency = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
			return (data == null || data.buyOffers == null) ? null : data.buyOffers.FirstOrDefault(o => o.costCurrency == softCurrency);
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public bool IsLevelLocked()
	{
		ProtoSocialBoostManager data = Data;
		return data == null || SVLevelManager.Instance == null || SVLevelManager.Instance.Level < data.levelLock;
	}

	/// <summary>Seconds until the offer may be bought again; 0 or less when it may be bought now.</summary>
	public int GetBuyCooldownRemaining(SocialBoostBuyOffer offer)
	{
		long lastBuy;
		if (offer == null || !_lastBuyTimes.TryGetValue(offer.item, out lastBuy))
		{
			return 0;
		}
		return (int)(lastBuy + offer.cooldown - SVTime.CurrentUnix());
	}

	/// <summary>The coin bottle badge shows while the bottle can be bought.</summary>
	public bool isCoinBottleBadgeOn()
	{
		return isSocialBoostOptOn() && !IsLevelLocked() && coinBuyOffer != null && GetBuyCooldownRemaining(coinBuyOffer) <= 0;
	}

	/// <summary>The co-op's shared boosts that have started and not yet expired.</summary>
	public IEnumerable<MarketV2EntityBoost> GetActiveMarketBoosts()
	{
		if (AllianceMarketV2Manager.Instance == null || !AllianceMarketV2Manager.IsAllianceTradingAvailable())
		{
			return Enumerable.Empty<MarketV2EntityBoost>();
		}
		return AllianceMarketV2Manager.Instance.GetEntities<MarketV2EntityBoost>(MarketV2EntityType.SocialBoost)
			.Where(b => !b.NotStarted() && !b.IsExpired()).ToList();
	}

	public void TrackSessionStats(StatManager.SessionTrackState sessionState)
	{
		StatManager.Instance.TrackCount("game_stats", "social_boosts", sessionState.ToString(), GetActiveMarketBoosts().Count());
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary times = new BlobSaveDictionary();
		foreach (KeyValuePair<string, long> kvp in _lastBuyTimes)
		{
			times.Add(kvp.Key, kvp.Value);
		}
		return new BlobSaveDictionary()
		{
			{ "lastBuy", times },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_lastBuyTimes.Clear();
		Dictionary<string, object> times = membersAndValues.GetDictionary("lastBuy");
		if (times != null)
		{
			foreach (KeyValuePair<string, object> kvp in times)
			{
				_lastBuyTimes[kvp.Key] = Convert.ToInt64(kvp.Value);
			}
		}
	}
}
