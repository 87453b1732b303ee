using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Messages of the day: picks the cards the player may see now (level reached, requirements met,
/// not cooling down) when the game has loaded and at each level-up, runs each card's limited-time
/// countdown and cooldown, and remembers which cards were seen. Once the game has loaded it pops
/// the message dialog up by itself with the cards due to autopop: shown fewer than autopopMaxViews
/// times, past their autopop cooldown and meeting autopopRequirements. The cards' runtime state
/// is kept in the player's blob.
/// </summary>
public class MotdManager : MonoBehaviour, IUserBlobCallbacks2
{
	public const string kFeatureTime = "motd";

	public static MotdManager Instance { get; private set; }

	private readonly List<ProtoMotd> _activeCards = new List<ProtoMotd>();

	public List<ProtoMotd> ActiveCards
	{
		get { return _activeCards; }
	}

	private static long Now
	{
		get { return SVTime.CurrentUnixWithFeatureOffset(kFeatureTime); }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		SVLevelManager.LevelUp += OnLevelUp;
		PickCards();
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		SVLevelManager.LevelUp -= OnLevelUp;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Seconds from now (on the motd clock) to the timestamp; negative once it is past.</summary>
	public static int SecondsUntil(long timestamp)
	{
		return (int)(timestamp - Now);
	}

	/// <summary>Rebuilds the active cards: those the player's level and requirements allow and that are not cooling down.</summary>
	public void PickCards()
	{
		_activeCards.Clear();
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		long now = Now;
		foreach (ProtoMotd motd in SVProtoDatabase.GetDataByType<ProtoMotd>().Values)
		{
			if (motd.levelRequirement > level || motd.runtimeCooldownExpiration > now)
			{
				continue;
			}
			if (motd.runtimeLimitedTimeExpiration > 0 && motd.runtimeLimitedTimeExpiration <= now)
			{
				continue;
			}
			if (motd.customRequirements != null && !motd.customRequirements.EvaluateOrDefault(false))
			{
				continue;
			}
			_activeCards.Add(motd);
		}
	}

	private void OnGameDidLoad()
	{
		PickCards();
		Autopop();
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		PickCards();
	}

	/// <summary>
	/// Opens the message dialog with the active cards that are due to pop up by themselves, and
	/// counts the view and starts each one's autopop cooldown; returns the dialog, or null when no
	/// card is due.
	/// </summary>
	public MotdMainDialog Autopop()
	{
		long now = Now;
		List<ProtoMotd> due = _activeCards.Where(motd => motd.runtimeAutopopViewedCount < motd.autopopMaxViews
			&& now >= motd.runtimeNextAllowedAutopop && motd.autopopRequirements.EvaluateOrDefault(true)).ToList();
		if (due.Count == 0)
		{
			return null;
		}
		MotdMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		if (dialog == null)
		{
			return null;
		}
		foreach (ProtoMotd motd in due)
		{
			motd.runtimeAutopopViewedCount++;
			motd.runtimeNextAllowedAutopop = now + motd.autopopCooldownSeconds;
		}
		dialog.Show(due);
		SVGameManager.RequestSaveUserBlob();
		return dialog;
	}

	/// <summary>Starts the card's limited-time countdown the first time it is shown.</summary>
	public void StartLimitedTimeExpiration(ProtoMotd motd)
	{
		motd.runtimeViewed = true;
		if (motd.runtimeLimitedTimeExpiration == 0)
		{
			int seconds = motd.limitedTimeSecondsExpression != null ? motd.limitedTimeSecondsExpression.EvaluateOrDefault(motd.limitedTimeSeconds) : motd.limitedTimeSeconds;
			if (seconds > 0)
			{
				motd.runtimeLimitedTimeExpiration = Now + seconds;
			}
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>Puts the card on its cooldown and takes it off the active cards.</summary>
	public void BeginManualCooldown(ProtoMotd motd)
	{
		motd.runtimeCooldownExpiration = Now + motd.cooldownSeconds;
		_activeCards.Remove(motd);
		SVGameManager.RequestSaveUserBlob();
	}

	public static object hasSeenMOTD(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("hasSeenMOTD", args, new string[] { "id" });
		ProtoMotd motd = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>((string)args[0]);
		return motd != null && motd.runtimeViewed;
	}

	/// <summary>Seconds left of the card's limited time; 0 when it has none running.</summary>
	public static object getMOTDRuntimeLimitedTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getMOTDRuntimeLimitedTime", args, new string[] { "id" });
		ProtoMotd motd = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>((string)args[0]);
		return (motd == null || motd.runtimeLimitedTimeExpiration == 0) ? 0 : Math.Max(0, SecondsUntil(motd.runtimeLimitedTimeExpiration));
	}

	/// <summary>Seconds left of the running flash sale card's limited time; 0 when none runs.</summary>
	public static object getFlashSaleMOTDRuntimeLimitedTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		int seconds = 0;
		foreach (ProtoMotd motd in SVProtoDatabase.GetDataByType<ProtoMotd>().Values)
		{
			if (motd.cardType == MotdCardType.FlashSale && motd.runtimeLimitedTimeExpiration > 0)
			{
				seconds = Math.Max(seconds, SecondsUntil(motd.runtimeLimitedTimeExpiration));
			}
		}
		return seconds;
	}

	/// <summary>A player who paid before but not in the last month.</summary>
	public static object isRepeatBuyerLapsed(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return PlayerPurchaseTracker.Instance != null
			&& PlayerPurchaseTracker.Instance.getPlayerPayCategory() == PlayerPurchaseCategory.LAPSED_MONTHLY_ACTIVE_PAYER;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary cards = new BlobSaveDictionary();
		foreach (ProtoMotd motd in SVProtoDatabase.GetDataByType<ProtoMotd>().Values)
		{
			if (motd.runtimeViewed || motd.runtimeCooldownExpiration != 0 || motd.runtimeLimitedTimeExpiration != 0 || motd.runtimeAutopopViewedCount != 0)
			{
				BlobSaveDictionary card = new BlobSaveDictionary();
				card.Add("v", motd.runtimeViewed);
				card.Add("c", motd.runtimeCooldownExpiration);
				card.Add("l", motd.runtimeLimitedTimeExpiration);
				card.Add("a", motd.runtimeAutopopViewedCount);
				card.Add("n", motd.runtimeNextAllowedAutopop);
				cards.Add(motd.id, card);
			}
		}
		return new BlobSaveDictionary()
		{
			{ "cards", cards },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		Dictionary<string, object> cards = membersAndValues.GetDictionary("cards");
		if (cards == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> kvp in cards)
		{
			ProtoMotd motd = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>(kvp.Key);
			Dictionary<string, object> card = kvp.Value as Dictionary<string, object>;
			if (motd != null && card != null)
			{
				motd.runtimeViewed = card.GetOrDefault("v", false);
				motd.runtimeCooldownExpiration = card.GetOrDefault("c", 0L);
				motd.runtimeLimitedTimeExpiration = card.GetOrDefault("l", 0L);
				motd.runtimeAutopopViewedCount = card.GetOrDefault("a", 0);
				motd.runtimeNextAllowedAutopop = card.GetOrDefault("n", 0L);
			}
		}
	}
}
