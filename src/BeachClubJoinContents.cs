/*
 * Drives the join tab of the club screen: it shows recommended clubs, holds the search text and
 * filter steppers, and pages search results into a streaming scroll panel. Initialize sets the
 * default filters and calls RefreshContents, which asks AllianceManager for recommendations.
 * OnSearchClicked calls Search, which copies the current filters into the *Filter fields and
 * resets the streaming data manager. PerformFetch then runs each page request with those fields
 * and moves the static view state from Searching to ViewResults. Each stepper handler clamps or
 * wraps its value and raises property-change notices so bound widgets refresh.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;


public class BeachClubJoinContents : BeachClubBaseContents, ISVStreamingScrollPanel
{	
	public enum ViewState
	{
		Default,
		Searching,
		ViewResults
	}
	
	[SerializeField] protected UIInput searchInput;
	
	[SerializeField] protected SVStreamingScrollPanelDataManager streamingDataManager;
	
	/// <summary>
	/// Static, so every instance shares one state, and GetCurrentState can read it without an
	/// instance; PerformFetch reads it to refuse a second request while one is in flight.
	/// </summary>
	private static ViewState _currentState;
	private List<AllianceInfo> _recommendedAlliances;
	
	private bool _showSearchContents;
	private bool _fetchingRecommendations;
	private int _minMembers;
	private int _maxMembers;
	private int _avgLevel;
	private int _avgWRR;
	private string _locale;
	private string _language;
	/// <summary>
	/// Key and value are both null, so picking this entry clears _locale and _language, and the
	/// Language getter then shows the localized Any text.
	/// </summary>
	private KeyValuePair<string, string> _anyLanguage;
	/// <summary>
	/// Item count of the latest search callback only, so an empty later page makes HasResults false
	/// again.
	/// </summary>
	private int _lastFetchResultCount;
	
	/// <summary>
	/// nameFilter through _maxMemberFilter are captured by Search and read by PerformFetch;
	/// _publicOnly has no captured copy and is read as it stands.
	/// </summary>
	private string nameFilter;
	private string mottoFilter;
	private string _languageFilter;
	private int? _minMemberFilter;
	private int? _maxMemberFilter;
	private bool _publicOnly;
	
	/// <summary>
	/// The WRR stepper moves in steps of 500 from 0, so its value stays a multiple of 500 within
	/// 0..50000.
	/// </summary>
	private const int _avgWRRDelta = 500;
	private const int _maxWRRSearch = 50000;
	
	private const string kAnyKey = "AllianceManager_Generic_Any";
	private const string kDefaultSearchBarTextKey = "AllianceManager_Filters_Search";
	
	public static ViewState GetCurrentState()
	{
		return _currentState;
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (searchInput != null)
		{
			searchInput.defaultText = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", kDefaultSearchBarTextKey);
		}
		
		_recommendedAlliances = new List<AllianceInfo>(5);
		_minMembers = 1;
		// The member range starts wide open, from 1 to the per-alliance cap.
		_maxMembers = AllianceManager.MaximumMembersPerAlliance;
		_publicOnly = true;
		_anyLanguage = new KeyValuePair<string, string>(null, null);
		
		RefreshContents();
	}
	
	public override void RefreshContents()
	{
		// Writes the static field directly, bypassing the setter's change check;
		// NotifyAllPropertiesChanged below covers the notice.
		_currentState = ViewState.Default;
		UpdateRecommendedClubs();
		NotifyAllPropertiesChanged();
	}
	
	public override void ViewClubInfo(AllianceInfo alliance)
	{
		StatManager.Instance.TrackCount("game_actions", "beach_club", "join_co-op", "select", alliance.Id, 1);
		base.ViewClubInfo(alliance);		
	}
	
	public ViewState CurrentState
	{
		get
		{
			// Every read of this getter also sets yPanelClipOffset to -20 on each child
			// Clipped3DModel.
			var clippedModels = GetComponentsInChildren<Clipped3DModel>();
			foreach (var model in clippedModels)
			{
				model.yPanelClipOffset = -20.0f;
			}		
			return BeachClubJoinContents._currentState;			
		}
		private set
		{
			// Notifies only on a real change.
			if (BeachClubJoinContents._currentState != value)
			{
				BeachClubJoinContents._currentState = value;
				NotifyPropertyChanged("CurrentState");
			}
		}
	}
	
	public bool IsInAlliance
	{
		get
		{
			return _parentViewModel.IsInAlliance;
		}
	}
	
	public bool HasResults
	{
		get
		{
			// Each read that returns true records a search "view" stat.
			bool retVal = (_lastFetchResultCount > 0);
			if (retVal)
			{
				StatManager.Instance.TrackCount("game_actions", "beach_club", "search_co-op", "view", 1);				
			}
			return retVal;
		}
	}
	
	public bool SearchEnabled
	{
		get
		{
			// True when the filter panel is open or the box holds text; OnSearchChanged re-raises
			// this notice as the text is edited.
			return (_showSearchContents || (searchInput != null && !string.IsNullOrEmpty(searchInput.value)));
		}
	}
	
	public AllianceInfo[] RecommendedClubs
	{
		get
		{
			return _recommendedAlliances.ToArray();
		}
	}
	
	public bool ShowSearchContents
	{
		get
		{
			return _showSearchContents;
		}
		set
		{
			if (value != _showSearchContents)
			{
				_showSearchContents = value;
				// SearchEnabled and AdvancedButtonLabel are derived from this flag, so their
				// notices must go out with it.
				NotifyPropertyChanged("ShowSearchContents");
				NotifyPropertyChanged("SearchEnabled");
				NotifyPropertyChanged("AdvancedButtonLabel");
			}
		}
	}
	
	public string AdvancedButtonLabel
	{
		get
		{
			if (_showSearchContents)
			{
				return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "AllianceManager_JoinTab_Hide"); 
			}
			else
			{
				return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "AllianceManager_JoinTab_Filters");
			}
		}
	}
	
	public string MinimumMembers
	{
		get
		{
			return _minMembers.ToStringInvariant();
		}
	}
	
	public string MaximumMembers
	{
		get
		{
			return _maxMembers.ToStringInvariant();
		}
	}
	
	public string AverageLevel
	{
		get
		{
			// Zero means no level filter and is shown as the localized Any text.
			if (_avgLevel == 0)
			{
				return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", kAnyKey);
			}
			
			return _avgLevel.ToStringInvariant();
		}
	}
	
	public string AverageWRR
	{
		get
		{
			return _avgWRR.ToStringInvariant();
		}
	}
	
	public string Language
	{
		get
		{
			if (_language == null)
			{
				return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", kAnyKey);
			}
			
			return _language; 
		}
	}
	
	public string PrivacyType
	{
		get
		{
			// Returns a localization key, not translated text.
			return (_publicOnly ? "AllianceManager_Filters_On" : "AllianceManager_Filters_Off");
		}
	}
	
	public bool MinMemberDecreaseEnabled
	{
		get
		{
			// The member steppers keep 1 <= _minMembers <= _maxMembers <=
			// MaximumMembersPerAlliance; these four getters say which buttons can still move.
			return (_minMembers > 1);
		}
	}
	
	public bool MinMemberIncreaseEnabled
	{
		get
		{
			return (_minMembers < _maxMembers);
		}
	}
	
	public bool MaxMemberDecreaseEnabled
	{
		get
		{
			return (_maxMembers > _minMembers);
		}
	}
	
	public bool MaxMemberIncreaseEnabled
	{
		get
		{
			return (_maxMembers < AllianceManager.MaximumMembersPerAlliance);
		}
	}
	
	public bool AverageWRRDecreaseEnabled
	{
		get
		{
			return _avgWRR > 0;
		}
	}
	
	public bool AverageWRRIncreaseEnabled
	{
		get
		{
			return _avgWRR < _maxWRRSearch;
		}
	}
	

	
	private void UpdateRecommendedClubs()
	{
		// The list is cleared even when no request starts. The flag stops overlapping requests and
		// is cleared in the callback on success or failure, so a failed request can be retried.
		_recommendedAlliances.Clear();
		if (!IsInAlliance && !_fetchingRecommendations)
		{
			_fetchingRecommendations = true;
			AllianceManager.RecommendedAlliances(5, (bool result, List<AllianceInfo> alliances) =>
			{
				if (result)
				{
					_recommendedAlliances.AddRange(alliances);
					NotifyPropertyChanged("RecommendedClubs");
				}
				
				_fetchingRecommendations = false;
			}, true);		
		}
	}
	
	private void UpdateMemberButtonProperties()
	{
		NotifyPropertyChanged("MinMemberDecreaseEnabled");
		NotifyPropertyChanged("MinMemberIncreaseEnabled");
		NotifyPropertyChanged("MaxMemberDecreaseEnabled");
		NotifyPropertyChanged("MaxMemberIncreaseEnabled");
	}
	
	private void Search(string nameFilter)
	{
		// Trims, collapses whitespace runs to one space, then joins words with AND; for example "
		// sun   beach " becomes "sun AND beach". A null filter stays null.
		this.nameFilter = (nameFilter != null) ? System.Text.RegularExpressions.Regex.Replace(nameFilter.Trim(), @"\s+", " ").Replace(" ", " AND ") : nameFilter;
		// _locale is null when Any is selected, so the search then has no language filter.
		this._languageFilter = _locale;
		
		// The member range applies only while the filter panel is open; otherwise the range is
		// cleared and _publicOnly is set to false for this search.
		if (ShowSearchContents)
		{
			_minMemberFilter = _minMembers;
			_maxMemberFilter = _maxMembers;
		}
		else
		{
			_minMemberFilter = null;
			_maxMemberFilter = null;
			_publicOnly = false;
		}
		
		// PerformFetch reads the fields set above, so they are assigned before the data manager is
		// reset.
		if (streamingDataManager != null)
		{
			streamingDataManager.Reset(true);
		}
		
		// Closing the panel afterwards also re-raises SearchEnabled and the button label.
		ShowSearchContents = false;
	}
	
	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		// A request made while one is Searching returns without invoking its callback.
		if (_currentState == ViewState.Searching)
		{
			return;
		}
		
		CurrentState = ViewState.Searching;
		
		AllianceManager.SearchExtendedNew(nameFilter, _languageFilter, _minMemberFilter, _maxMemberFilter, _publicOnly, fetchOffset, fetchLimit, delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result, List<AllianceInfo> list) 
		{
			// The page is handed on with the offset, limit and callback of this request, then the
			// state moves to ViewResults.
			ProcessStreamingPanelResults(result, list, fetchOffset, fetchLimit, callback);				
			
			CurrentState = ViewState.ViewResults;
			
			if ( streamingDataManager != null && streamingDataManager.StreamingPanel != null && streamingDataManager.StreamingPanel.DragPanel != null)
			{
				// The drag panel is moved back to its start so each new page list shows from the
				// top.
				streamingDataManager.StreamingPanel.DragPanel.ResetPosition();
			}
			
			_lastFetchResultCount = list.Count;
			NotifyPropertyChanged("HasResults");
		}
			);
	}
	
	public void PopulateCell(GameObject cell, System.Object data)
	{
		// The cell is initialized with this view model as its parent and has its sub-text label
		// hidden.
		var alliance = (AllianceInfo)data;
				
		var cellViewModel = cell.GetComponent<BeachClubInfoCell>();
		if(cellViewModel)
		{
			cellViewModel.Initialize(this, new object[] { alliance });
			cellViewModel.ShowSubTextLabel = false;
		}
	}
	
	public void OnFiltersClicked()
	{
		ShowSearchContents = !ShowSearchContents;
	}
	
	public void OnSearchClicked()
	{
		string nameFilter = null;
		if (searchInput != null)
		{
			nameFilter = searchInput.value;
		}
		
		// Searches only when the filter panel is open or text was typed; the "advanced" stat is
		// sent only from the filter panel, with the text or an empty string.
		if (_showSearchContents || !string.IsNullOrEmpty(nameFilter))
		{
			if (_showSearchContents)
			{
				StatManager.Instance.TrackCount("game_actions", "beach_club", "search_co-op", "advanced", !string.IsNullOrEmpty(nameFilter) ? nameFilter : string.Empty, 1);
			}
			Search(nameFilter);
		}		
	}
	
	public void OnSearchChanged()
	{
		NotifyPropertyChanged("SearchEnabled");
	}
	
	public void OnMinimumMembersDecreaseButtonClicked()
	{
		_minMembers--;
		// Clamped so the minimum never drops below 1; pressing at 1 stays at 1.
		_minMembers = Mathf.Max(_minMembers, 1);
		NotifyPropertyChanged("MinimumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnMinimumMembersIncreaseButtonClicked()
	{
		_minMembers++;
		// Capped at _maxMembers; with min 10 and max 10 another press stays at 10.
		_minMembers = Mathf.Min(_minMembers, _maxMembers);
		NotifyPropertyChanged("MinimumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnMaximumMembersDecreaseButtonClicked()
	{
		_maxMembers--;
		// Cannot pass below _minMembers, keeping the range non-empty.
		_maxMembers = Mathf.Max(_maxMembers, this._minMembers);
		NotifyPropertyChanged("MaximumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnMaximumMembersIncreaseButtonClicked()
	{
		_maxMembers++;
		_maxMembers = Mathf.Min(_maxMembers, AllianceManager.MaximumMembersPerAlliance);
		NotifyPropertyChanged("MaximumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnAverageLevelDecreaseButtonClicked()
	{
		_avgLevel--;
		// Wraps from 0 (Any) to the maximum level, and the increase handler wraps past the maximum
		// back to 0.
		if (_avgLevel < 0)
		{
			_avgLevel = SVLevelManager.GetMaxLevel();
		}
		
		NotifyPropertyChanged("AverageLevel");
	}
	
	public void OnAverageLevelIncreaseButtonClicked()
	{
		_avgLevel++;
		if (_avgLevel > SVLevelManager.GetMaxLevel())
		{
			_avgLevel = 0;
		}
		
		NotifyPropertyChanged("AverageLevel");
	}
	
	public void OnAverageWRRDecreaseButtonClicked()
	{
		_avgWRR -= _avgWRRDelta;
		// Clamped at 0; the two Enabled notices are raised because both bounds may have changed.
		_avgWRR = Mathf.Max(_avgWRR, 0);
		NotifyPropertyChanged("AverageWRR");
		NotifyPropertyChanged("AverageWRRIncreaseEnabled");
		NotifyPropertyChanged("AverageWRRDecreaseEnabled");
	}
	
	public void OnAverageWRRIncreaseButtonClicked()
	{
		_avgWRR += _avgWRRDelta;
		_avgWRR = Mathf.Min(_avgWRR, _maxWRRSearch);
		NotifyPropertyChanged("AverageWRR");
		NotifyPropertyChanged("AverageWRRIncreaseEnabled");
		NotifyPropertyChanged("AverageWRRDecreaseEnabled");
	}
	
	public void OnLanguageIndexDecreaseButtonClicked()
	{
		// Each entry's key becomes _locale (sent to search) and its value becomes _language
		// (shown).
		var languages = ZLocManager._languageLocaleTranslation.ToArray();
		
		if (languages == null || languages.Length < 1)
		{
			return;
		}
		
		KeyValuePair<string, string> nextLanguage;
		if (_language == null)
		{
			nextLanguage = languages[languages.Length -1];
		}
		else
		{
			// If _language is not in the list, the index stays 0 and this step lands on Any.
			int currentLanguageIndex = 0;
			
			for (int i = 0; i < languages.Length; ++i)
			{
				if (_language == languages[i].Value)
				{
					currentLanguageIndex = i;
					break;
				}
			}
			
			// With languages A, B and C, decreasing runs Any, C, B, A, Any.
			nextLanguage = (currentLanguageIndex == 0 ? _anyLanguage : languages[currentLanguageIndex - 1]);
		}

		_locale = nextLanguage.Key;
		_language = nextLanguage.Value;

		NotifyPropertyChanged("Language");
	}
	
	public void OnLanguageIndexIncreaseButtonClicked()
	{
		var languages = ZLocManager._languageLocaleTranslation.ToArray();		
		
		if (languages == null || languages.Length < 1)
		{
			return;
		}
		
		KeyValuePair<string, string> nextLanguage;
		if (_language == null)
		{
			nextLanguage = languages[0];
		}
		else
		{
			int currentLanguageIndex = 0;
			
			for (int i = 0; i < languages.Length; ++i)
			{
				if (_language == languages[i].Value)
				{
					currentLanguageIndex = i;
					break;
				}
			}
			
			// With languages A, B and C, increasing runs Any, A, B, C, Any; a value not in the
			// list moves to the second entry.
			nextLanguage = ((currentLanguageIndex == (languages.Length - 1)) ? _anyLanguage : languages[currentLanguageIndex + 1]);
		}

		_locale = nextLanguage.Key;
		_language = nextLanguage.Value;

		NotifyPropertyChanged("Language");
	}
	
	public void OnPrivacyToggle()
	{
		_publicOnly = !_publicOnly;
		NotifyPropertyChanged("PrivacyType");
	}
}
