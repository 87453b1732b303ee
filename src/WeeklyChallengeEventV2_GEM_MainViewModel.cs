/*
 * Runs the main weekly challenge dialog: it picks and selects a starting tab, checks the
 * tournament leaderboard connection, and exposes weekly history stats to bindings. Initialize acts
 * only on a single EventContext model. It gathers every child ToggleTab, chooses the default tab
 * from quest state, the persisted startNewChallenge flag and tournament activity, and selects it
 * one frame later. The connection state is checked a frame after init and again on every network
 * change, and results go out through the static OnLeaderboardConnectionChanged for child view
 * models. Moving off the ratings tab, or closing while on it, clears startNewChallenge, and
 * OnDestroy removes the handlers Initialize added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class WeeklyChallengeEventV2_GEM_MainViewModel : EventV2_GEM_MainViewModel
{
	/// <summary>
	/// Every ToggleTab under this object, inactive ones included; filled only in Initialize, and
	/// OnDestroy and getSelectedTab iterate it directly.
	/// </summary>
	private ToggleTab[] tabs;
	private WeeklyChallengeEventV2Manager.EventContext _wcEventContext;
	private WeeklyChallengeEventV2ScoreHistory _history;

	/// <summary>
	/// Inventory flag key behind startNewChallenge, stored as 1 for true and 0 for false.
	/// </summary>
	private const string startNewChallenge_Flag = "WC_GEMStart";

	[UnityEngine.HideInInspector]
	public string defaultTab;

	/// <summary>
	/// Tab ids are matched against the GameObject names of the ToggleTabs, not against any other
	/// tab property.
	/// </summary>
	public const string ratingsTab = "tab-WRR";
	public const string leaderboardTab = "tab-Tournament";
	public const string leagueTab = "tab-League";

	private string _selectedTab;

	private bool _showHistory = false;

	/// <summary>
	/// Starts true so isLeaderboardConnected reports false until the first check result arrives.
	/// </summary>
	private bool _checkingLeaderboardConnection = true;

	private bool _leaderboardConnected = false;

	/// <summary>
	/// Static and persisted through the inventory flag, so the value outlives this dialog and is
	/// also read by WeeklyChallengeEventV2_ProgressViewModel.
	/// </summary>
	public static bool startNewChallenge
	{
		get
		{
			return InventoryHelper.GetFlag(startNewChallenge_Flag) != 0;
		}
		set
		{
			InventoryHelper.SetFlag(startNewChallenge_Flag, value ? 1 : 0);
		}
	}

	public static event Action<bool> OnLeaderboardConnectionChanged;
	public static event Action<bool> OnStartNewChallengeChanged;

	public WeeklyChallengeEventV2_GEM_MainViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Any other model list leaves the view model unbound: no tabs, no default tab and no
		// subscriptions.
		if (models.Length == 1 && models[0] is WeeklyChallengeEventV2Manager.EventContext)
		{
			_wcEventContext = models[0] as WeeklyChallengeEventV2Manager.EventContext;
			if (_wcEventContext != null)
				_history = _wcEventContext.GetWeeklyHistory();

			tabs = gameObject.GetComponentsInChildren<ToggleTab>(true);
			for (int ii = 0; ii < tabs.Length; ii++)
			{
				tabs[ii].Selected += OnSelectTab;
			}

			// Priority order: an active league intro quest picks the leaderboard tab; otherwise
			// the new-challenge flag or the intro quest picks ratings; otherwise a preset
			// defaultTab is kept, and failing that an active tournament picks the leaderboard and
			// anything else picks ratings.
			if (IsQuestActive("FTUE_LeagueIntro_WeeklyChallenge_1"))
			{
				defaultTab = leaderboardTab;
			}
			else if (startNewChallenge || IsQuestActive("FTUE_Intro_WeeklyChallenge_1"))
				defaultTab = ratingsTab;
			else if (String.IsNullOrEmpty(defaultTab))
			{
				if (_wcEventContext.Tournament != null && _wcEventContext.Tournament.IsActive)
					defaultTab = leaderboardTab;
				else
					defaultTab = ratingsTab;
			} 

			// Deferred because SelectTabByName skips tabs that are not yet active in the
			// hierarchy.
			StartCoroutine(SelectTabAfterFrame(defaultTab));

			GenericTouchListener.Instance.OnClick += OnClickAnywhere;
			// All three leaderboard lifecycle events go to one handler, which closes dialogs only
			// when the event concerns this tournament's leaderboard.
			LeaderboardManager.OnLeaderboardEnded += this.LeaderboardManager_OnLeaderboardEnded;
			LeaderboardManager.OnLeaderboardUnlocked += this.LeaderboardManager_OnLeaderboardEnded;
			LeaderboardManager.OnLeaderboardStarted += this.LeaderboardManager_OnLeaderboardEnded;
					
			_checkingLeaderboardConnection = true;
			StartCoroutine(UpdateConnectionNextFrame()); //Prevents bug caused by click event choosing this object in hierarchy

			NetStatus.ConnectionEvent += this.OnConnectionChanged;
		}
	}

	/// <summary>
	/// Returns false when no quest manager instance exists.
	/// </summary>
	private bool IsQuestActive(string questName) {
		if(SVQuestManager.Instance != null && SVQuestManager.Instance.GetState(questName) == ProtoQuestState.Active)
		{
			return true;
		}

		return false;
	}

	private IEnumerator UpdateConnectionNextFrame() {
		yield return null;
		UpdateConnection(true);
	}

	/// <summary>
	/// With an active tournament and a leaderboard, it refreshes scores with OnLeaderboardUpdated
	/// as the callback and also waits for a matching scores-updated event. With no tournament or no
	/// leaderboard it reports success at once, so having no tournament counts as connected.
	/// </summary>
	private void UpdateConnection(bool clearCache = false)
	{
		if (_wcEventContext.Tournament != null && _wcEventContext.Tournament.IsActive)
		{
			PeriodicLeaderboard pl = _wcEventContext.Tournament.Leaderboard;
			if (pl != null)
			{
				if (clearCache)
					pl.ClearCache();

				pl.RefreshScores(OnLeaderboardUpdated, true);
				LeaderboardManager.OnLeaderboardScoresUpdated += OnleaderboardScoresUpdate;
			}
			else
			{
				OnLeaderboardUpdated(true);
			}
		}
		else
		{
			OnLeaderboardUpdated(true);
		}
	}

	/// <summary>
	/// Compares by reference through object casts. On a match it reports success and removes
	/// itself, so it fires once per subscription.
	/// </summary>
	private void OnleaderboardScoresUpdate(string leaderboardId, AbstractLeaderboard leaderboard)
	{
		PeriodicLeaderboard pl = _wcEventContext.Tournament.Leaderboard;
		if ((object)leaderboard == (object)pl)
		{
			OnLeaderboardUpdated(true);
			LeaderboardManager.OnLeaderboardScoresUpdated -= OnleaderboardScoresUpdate;
		}
	}

	/// <summary>
	/// Ends the pending check and stores the result that isLeaderboardConnected will report.
	/// </summary>
	private void OnLeaderboardUpdated(bool success)
	{
		_checkingLeaderboardConnection = false;
		_leaderboardConnected = success;

		// Listeners receive the success argument.
		if (OnLeaderboardConnectionChanged != null)
			OnLeaderboardConnectionChanged(success);
	}

	/// <summary>
	/// Ignores its argument and asks NetStatus directly. Going offline reports failure only when no
	/// check is pending, so a check already in progress decides the result.
	/// </summary>
	private void OnConnectionChanged(bool online)
	{
		if (NetStatus.IsOnline())
		{
			UpdateConnection();
		}
		else if (!_checkingLeaderboardConnection)
		{
			OnLeaderboardUpdated(false);
		}
	}

	public bool isCheckingLeaderboardConnection { get { return _checkingLeaderboardConnection; } }
	/// <summary>
	/// True only after a finished check reported success.
	/// </summary>
	public bool isLeaderboardConnected { get { return !_checkingLeaderboardConnection && _leaderboardConnected; } }

	void OnDestroy()
	{
		// Closing the dialog while on the ratings tab uses up the new-challenge flag, the same as
		// leaving that tab.
		if (startNewChallenge && _selectedTab == ratingsTab)
			startNewChallenge = false;

		LeaderboardManager.OnLeaderboardEnded -= this.LeaderboardManager_OnLeaderboardEnded;
		LeaderboardManager.OnLeaderboardUnlocked -= this.LeaderboardManager_OnLeaderboardEnded;
		LeaderboardManager.OnLeaderboardStarted -= this.LeaderboardManager_OnLeaderboardEnded;
		GenericTouchListener.Instance.OnClick -= OnClickAnywhere;

		NetStatus.ConnectionEvent -= this.OnConnectionChanged;

		for (int ii = 0; ii < tabs.Length; ii++)
		{
			tabs[ii].Selected -= OnSelectTab;
		}
	}

	private void LeaderboardManager_OnLeaderboardEnded(string id, AbstractLeaderboard leaderboard)
	{
		// Reference comparison against this tournament's leaderboard; any match closes every open
		// dialog.
		if (_wcEventContext.Tournament != null && (object)_wcEventContext.Tournament.Leaderboard == (object)leaderboard)
			SVUIManager.Instance.CloseAllDialogs();
	}

	/// <summary>
	/// Selects the first tab that is active in the hierarchy and has the given name; with no match,
	/// nothing changes.
	/// </summary>
	private void SelectTabByName(string tabName)
	{
		for (int ii = 0; ii < tabs.Length; ii++)
		{
			var tab = tabs[ii];
			if (tab != null && tab.gameObject.activeInHierarchy && tab.gameObject.name == tabName)
			{
				tab.Select();
				break;
			}
		}
	}

	private IEnumerator SelectTabAfterFrame(string tabName)
	{
		// wait a frame so proper tab will be active
		yield return null;

		SelectTabByName(tabName);
	}

	public void SelectBonusTab()
	{
		SelectTabByName(leaderboardTab);
	}

	/// <summary>
	/// _selectedTab is updated last so the check still sees the previous tab. For example, with the
	/// flag set, moving from tab-WRR to tab-Tournament clears the flag and raises
	/// OnStartNewChallengeChanged(false).
	/// </summary>
	private void OnSelectTab(ToggleTab tab)
	{
		HideHistory();
		SVTooltip.DismissAllTooltips();
		NotifyPropertyChanged("getSelectedTab");
		if (startNewChallenge && _selectedTab == ratingsTab && tab.name != ratingsTab)
		{
			startNewChallenge = false;
			NotifyPropertyChanged("startNewChallenge");
			if (OnStartNewChallengeChanged != null)
				OnStartNewChallengeChanged(startNewChallenge);
		}

		_selectedTab = tab.name;
	}

	/// <summary>
	/// Name of the first tab that is active in the hierarchy and whose IsActive is true; an empty
	/// string when there is none.
	/// </summary>
	public string getSelectedTab
	{
		get 
		{
			for (int ii = 0; ii < tabs.Length; ii++)
			{
				var tab = tabs[ii];
				if (tab != null && tab.gameObject.activeInHierarchy && tab.IsActive)
					return tab.gameObject.name;
			}

			return string.Empty;
		}
	}
	
	public bool canSurfaceLeagues
	{
		get { return LeaderboardManager.areLeaguesEnabled; }
	}

	public bool canSurfaceTournament
	{
		get
		{
			if (_wcEventContext != null && _wcEventContext.Tournament != null)
				return _wcEventContext.Tournament.CanSurfaceFeature;
			return false;
		}
	}

	public int getBronzeWinCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.BronzeTier;
		}
	}

	public int getSilverWinCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.SilverTier;
		}
	}

	public int getGoldWinCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.GoldTier;
		}
	}

	public int getFirstPlaceCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.FirstPlaceCount;
		}
	}

	public int getSecondPlaceCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.SecondPlaceCount;
		}
	}

	public int getThirdPlaceCount
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.ThirdPlaceCount;
		}
	}

	public int getMaxPoints
	{
		get
		{
			if (_history == null)
				return 0;
			return _history.MaxScore;
		}
	}

	/// <summary>
	/// Returns 0 when there is no context or no completions; otherwise the total score divided by
	/// completions, for example 900 over 3 gives 300.
	/// </summary>
	public float getAveragePoints
	{
		get
		{
			if (_wcEventContext == null || _wcEventContext.TotalCompletions <= 0)
				return 0;

			return _history.TotalScore/_wcEventContext.TotalCompletions;
		}
	}

	public bool showHistory { get { return _showHistory; } }
	public void ToggleHistory()
	{
		_showHistory = !_showHistory;
		
		NotifyPropertyChanged("showHistory");
	}

	/// <summary>
	/// Hiding waits until the end of the frame, and the routine checks again so that a toggle made
	/// in the meantime is not reversed.
	/// </summary>
	private void HideHistory()
	{
		if (_showHistory)
			StartCoroutine(HideHistoryRoutine());
	}

	private IEnumerator HideHistoryRoutine()
	{
		yield return new UnityEngine.WaitForEndOfFrame();

		if (_showHistory)
			ToggleHistory();
	}

	/// <summary>
	/// A click anywhere on screen closes the history panel.
	/// </summary>
	private void OnClickAnywhere(UnityEngine.GameObject go)
	{
		HideHistory();
	}
}
