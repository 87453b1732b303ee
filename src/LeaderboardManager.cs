/*
 * Builds leaderboard objects from proto data at Start and ticks them about once a second of
 * Time.time after the game has loaded. Boards and the league totals are written to and read back
 * from the user save blob as one dictionary. The last-seen timestamp from that blob is passed to
 * each board's Initialize, letting a board tell whether its period changed while the game was
 * closed. Static accessors go through Instance and return null or 0 when no manager exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's leaderboards (server leaderboards and faux ones), starts them once the saved
/// game has loaded, updates them and reports their starts, ends, score updates and league changes.
/// It also keeps what the player's league career adds up to: the best league reached and the weeks
/// spent in Diamond. Leaderboards unlock at the level set in LeaderboardUnlockLevel; leagues run while the
/// LeaguesEnabled setting is on.
/// </summary>
public class LeaderboardManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Handlers receive the board's id along with the board itself.
	/// </summary>
	public delegate void LeaderboardEvent(string leaderboardId, AbstractLeaderboard leaderboard);

	private const string kMainLeaderboardId = "WRR_Leaderboard_01";
	private const string kLeagueFTUEFlag = "LeagueFTUE_Complete";
	private const string BLOBDATA_BOARDS = "boards";
	private const string BLOBDATA_LAST_SEEN = "lastSeen";
	private const string BLOBDATA_MAX_LEAGUE = "maxLeague";
	private const string BLOBDATA_WEEKS_DIAMOND = "weeksDiamond";

	public static LeaderboardManager Instance { get; private set; }

	public static event Action OnLeaderboardsInitialized;
	public static event Action OnLeaderboardLeagueChanged;
	public static event LeaderboardEvent OnLeaderboardStarted;
	public static event LeaderboardEvent OnLeaderboardEnded;
	public static event LeaderboardEvent OnLeaderboardUnlocked;
	public static event LeaderboardEvent OnLeaderboardScoresUpdated;

	public static bool areLeaderboardsUnlocked { get; private set; }
	public static bool areLeaguesEnabled { get; private set; }

	/// <summary>The league introduction runs once leagues are on, until its flag is set.</summary>
	public static bool IsLeagueFTUEActive
	{
		get { return areLeaguesEnabled && InventoryHelper.GetFlag(kLeagueFTUEFlag) == 0; }
	}

	/// <summary>
	/// Keyed by proto id; proto types other than the real and faux periodic ones get no board.
	/// </summary>
	private readonly Dictionary<string, AbstractLeaderboard> _leaderboards = new Dictionary<string, AbstractLeaderboard>();
	/// <summary>
	/// Refreshed after each tick and saved, so on the next load it marks when the boards were last
	/// seen running.
	/// </summary>
	private long _lastSeenTimestamp;
	private string _maxLeagueId;
	private int _weeksDiamond;
	/// <summary>
	/// A Time.time value that throttles Update to about one pass per second.
	/// </summary>
	private float _nextUpdateTime;

	public bool IsInitialized { get; private set; }

	private void Awake()
	{
		// Set in Awake so other components can reach the static accessors before this Start runs.
		Instance = this;
	}

	private void Start()
	{
		foreach (ProtoAbstractLeaderboard data in SVProtoDatabase.GetDataByType<ProtoAbstractLeaderboard>().Values)
		{
			if (data is ProtoRealLeaderboard)
			{
				_leaderboards[data.id] = new RealLeaderboard((ProtoRealLeaderboard)data);
			}
			else if (data is ProtoFauxPeriodicLeaderboard)
			{
				_leaderboards[data.id] = new FauxLeaderboard((ProtoFauxPeriodicLeaderboard)data);
			}
		}
		// Registers for the user save blob, so the save system calls GetBlobDataToSave and
		// RestoreFromBlobData on this component.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVLevelManager.LevelUp += OnLevelUp;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	/// <summary>The boards start once the saved game (the player, their level, the boards' data) is back.</summary>
	private void OnGameDidLoad()
	{
		// The handler removes itself, so setup runs once per manager.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		// League and unlock state are read before any board initializes, because boards check them
		// during setup.
		UpdateLeaguesEnabled();
		UpdateUnlocked();
		foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
		{
			leaderboard.Initialize(_lastSeenTimestamp);
		}
		IsInitialized = true;
		if (OnLeaderboardsInitialized != null)
		{
			OnLeaderboardsInitialized();
		}
	}

	private void Update()
	{
		if (!IsInitialized || Time.time < _nextUpdateTime)
		{
			return;
		}
		// The interval is measured in Time.time; ticks wait until OnGameDidLoad sets
		// IsInitialized.
		_nextUpdateTime = Time.time + 1f;
		foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
		{
			leaderboard.Update();
		}
		_lastSeenTimestamp = SVTime.CurrentUnix();
	}

	private void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
		{
			// Only boards that implement IDisposable are disposed.
			if (leaderboard is IDisposable)
			{
				(leaderboard as IDisposable).Dispose();
			}
		}
		// A newer manager that has already replaced Instance is left in place.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel level)
	{
		UpdateUnlocked();
	}

	private void UpdateUnlocked()
	{
		bool wasUnlocked = areLeaderboardsUnlocked;
		// A missing setting gives 0, so every level unlocks; without a level manager, boards stay
		// locked.
		int unlockLevel = SVProtoDatabase.GetSettingOrDefault("LeaderboardUnlockLevel", 0);
		areLeaderboardsUnlocked = SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= unlockLevel;
		// Acts only on the locked-to-unlocked change after load; before load, OnGameDidLoad
		// handles the first setup.
		if (areLeaderboardsUnlocked && !wasUnlocked && IsInitialized)
		{
			foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
			{
				leaderboard.Initialize(_lastSeenTimestamp);
				Raise(OnLeaderboardUnlocked, leaderboard);
			}
		}
	}

	/// <summary>Reads whether leagues run; when they come on, the server leaderboards move into them.</summary>
	public void UpdateLeaguesEnabled()
	{
		bool wasEnabled = areLeaguesEnabled;
		// A missing setting counts as leagues on.
		areLeaguesEnabled = SVProtoDatabase.GetSettingOrDefault("LeaguesEnabled", true);
		if (areLeaguesEnabled && !wasEnabled)
		{
			foreach (AbstractLeaderboard leaderboard in _leaderboards.Values)
			{
				RealLeaderboard real = leaderboard as RealLeaderboard;
				// The league-changed event fires once for each server board whose StartInLeagues
				// returns true.
				if (real != null && real.StartInLeagues())
				{
					RaiseLeaderboardLeagueChanged();
				}
			}
		}
	}

	public AbstractLeaderboard GetLeaderboardById(string leaderboardId)
	{
		AbstractLeaderboard leaderboard;
		// A null id maps to an empty string, because Dictionary rejects null keys.
		_leaderboards.TryGetValue(leaderboardId ?? string.Empty, out leaderboard);
		return leaderboard;
	}

	/// <summary>The league the player plays in on the main leaderboard.</summary>
	public static ProtoLeague GetCurrentLeague()
	{
		// Gives null when there is no manager or the main board is not a PeriodicLeaderboard.
		PeriodicLeaderboard main = (Instance == null) ? null : Instance.GetLeaderboardById(kMainLeaderboardId) as PeriodicLeaderboard;
		return (main == null) ? null : main.CurrentLeague;
	}

	public static ProtoLeague GetMaxLeague()
	{
		// Only the id is stored, so the league is looked up again in the proto database on each
		// call.
		return (Instance == null || Instance._maxLeagueId == null) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoLeague>(Instance._maxLeagueId);
	}

	public static void SetMaxLeague(ProtoLeague league)
	{
		if (Instance != null && league != null)
		{
			Instance._maxLeagueId = league.id;
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public static int GetWeeksDiamond()
	{
		return (Instance == null) ? 0 : Instance._weeksDiamond;
	}

	public static void IncrementWeeksDiamond()
	{
		if (Instance != null)
		{
			Instance._weeksDiamond++;
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>Expression function: when the periodic leaderboard named by the argument next ends.</summary>
	public static object GetEndtimeOfPeriodicLeaderboard(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("LeaderboardNextEndtime", args, new string[] { "id" });
		PeriodicLeaderboard leaderboard = (Instance == null) ? null : Instance.GetLeaderboardById((string)args[0]) as PeriodicLeaderboard;
		if (leaderboard == null)
		{
			// A missing board gives 0 as a long, matching the type of the other results.
			return 0L;
		}
		// An active board reports its current end; otherwise NextEndTimestamp is used.
		return leaderboard.IsActive ? leaderboard.EndTimestamp : leaderboard.NextEndTimestamp;
	}

	public static void RaiseLeaderboardStarted(AbstractLeaderboard leaderboard)
	{
		Raise(OnLeaderboardStarted, leaderboard);
	}

	public static void RaiseLeaderboardEnded(AbstractLeaderboard leaderboard)
	{
		Raise(OnLeaderboardEnded, leaderboard);
	}

	public static void RaiseLeaderboardUpdated(AbstractLeaderboard leaderboard)
	{
		Raise(OnLeaderboardScoresUpdated, leaderboard);
	}

	public static void RaiseLeaderboardLeagueChanged()
	{
		if (OnLeaderboardLeagueChanged != null)
		{
			OnLeaderboardLeagueChanged();
		}
	}

	private static void Raise(LeaderboardEvent handler, AbstractLeaderboard leaderboard)
	{
		if (handler != null)
		{
			handler(leaderboard.Id, leaderboard);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary boards = new BlobSaveDictionary();
		foreach (KeyValuePair<string, AbstractLeaderboard> kvp in _leaderboards)
		{
			// Each board's data is stored under its id inside the boards entry.
			boards.Add(kvp.Key, kvp.Value.GetBlobDataToSave());
		}
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		blobData.Add(BLOBDATA_BOARDS, boards);
		blobData.Add(BLOBDATA_LAST_SEEN, _lastSeenTimestamp);
		blobData.Add(BLOBDATA_WEEKS_DIAMOND, _weeksDiamond);
		if (_maxLeagueId != null)
		{
			// The max league key is written only once a league has been set, so restore falls back
			// to null.
			blobData.Add(BLOBDATA_MAX_LEAGUE, _maxLeagueId);
		}
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_lastSeenTimestamp = membersAndValues.GetOrDefault(BLOBDATA_LAST_SEEN, 0L);
		_weeksDiamond = membersAndValues.GetOrDefault(BLOBDATA_WEEKS_DIAMOND, 0);
		_maxLeagueId = membersAndValues.GetOrDefault<string>(BLOBDATA_MAX_LEAGUE, null);
		Dictionary<string, object> boards = membersAndValues.GetDictionary(BLOBDATA_BOARDS);
		foreach (KeyValuePair<string, AbstractLeaderboard> kvp in _leaderboards)
		{
			// Boards with no saved entry keep their state from the constructor; saved ids that no
			// longer have a board are ignored.
			Dictionary<string, object> saved = (boards == null) ? null : boards.GetDictionary(kvp.Key);
			if (saved != null)
			{
				kvp.Value.RestoreFromBlobData(saved);
			}
		}
	}
}
