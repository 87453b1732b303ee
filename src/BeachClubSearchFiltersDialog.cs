/*
 * Holds the state of a search-filter dialog: the member range, average level, average WRR,
 * language and public-only steppers, plus the search box's placeholder text. Initialize sets the
 * defaults and closes the dialog when its parent is not a BeachClubJoinContents. Each button
 * handler clamps or wraps its value and raises property-change notices, and the getters format
 * those values for binding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BeachClubSearchFiltersDialog : ViewModelBase 
{
	[SerializeField] protected UIInput searchInput;
	
	private int _minMembers;
	private int _maxMembers;
	private int _avgLevel;
	private int _avgWRR;
	private string _language;
	private string _locale;
	private bool _isPublic;
	private KeyValuePair<string, string> _anyLanguage;
	
	private const int _avgWRRDelta = 500;
	private const int _maxWRRSearch = 50000;
	
	private const string kDefaultSearchBarTextKey = "AllianceManager_Filters_Search";
	private const string kAnyKey = "AllianceManager_Generic_Any";
	
	private BeachClubJoinContents _parentViewModel;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		_parentViewModel = parent as BeachClubJoinContents;
		// Closing does not stop the method; the defaults below are still set.
		if (_parentViewModel == null)
		{
			CloseDialog();
		}
		
		_minMembers = 1;
		// The maximum starts at 20 rather than the per-alliance cap; MaxMemberIncreaseEnabled
		// still compares against the cap.
		_maxMembers = 20;
		_isPublic = true;
		_anyLanguage = new KeyValuePair<string, string>(null, null);
		
		if (searchInput != null)
		{
			searchInput.defaultText = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", kDefaultSearchBarTextKey);
		}
		
		NotifyAllPropertiesChanged();
	}
	
	private void CloseDialog()
	{
		// Does nothing when no SVDialog sits on the same object.
		var dialog = GetComponent<SVDialog>();
		if(dialog != null)
		{
			dialog.CloseDialog(false, false);
		}
	}
	
	private void UpdateMemberButtonProperties()
	{
		NotifyPropertyChanged("MinMemberDecreaseEnabled");
		NotifyPropertyChanged("MinMemberIncreaseEnabled");
		NotifyPropertyChanged("MaxMemberDecreaseEnabled");
		NotifyPropertyChanged("MaxMemberIncreaseEnabled");
	}
	
	public void OnMinimumMembersDecreaseButtonClicked()
	{
		_minMembers--;
		// Clamping keeps 1 <= _minMembers <= _maxMembers <= MaximumMembersPerAlliance, the same
		// rule the Enabled getters report.
		_minMembers = Mathf.Max(_minMembers, 1);
		NotifyPropertyChanged("MinimumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnMinimumMembersIncreaseButtonClicked()
	{
		_minMembers++;
		_minMembers = Mathf.Min(_minMembers, _maxMembers);
		NotifyPropertyChanged("MinimumMembers");
		UpdateMemberButtonProperties();
	}
	
	public void OnMaximumMembersDecreaseButtonClicked()
	{
		_maxMembers--;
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
		// Level 0 means Any; stepping down from 0 wraps to the maximum level, and stepping up past
		// it wraps to 0.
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
		// Steps of 500 clamped to 0..50000, so 49500 plus one press gives 50000 and the next press
		// stays there.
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
		var languages = ZLocManager._languageLocaleTranslation.ToArray();
		
		if (languages == null || languages.Length < 1)
		{
			return;
		}
		
		KeyValuePair<string, string> nextLanguage;
		// From Any, decreasing jumps to the last language; with A, B and C the order is Any, C, B,
		// A, Any.
		if (_language == null)
		{
			nextLanguage = languages[languages.Length -1];
		}
		else
		{
			// A value not found in the list leaves the index at 0, so decreasing then lands on
			// Any.
			int currentLanguageIndex = 0;
			
			for (int i = 0; i < languages.Length; ++i)
			{
				if (_language == languages[i].Value)
				{
					currentLanguageIndex = i;
					break;
				}
			}
			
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
			
			// Past the last language the cycle returns to Any, whose null key and value show as
			// the localized Any text.
			nextLanguage = ((currentLanguageIndex == (languages.Length - 1)) ? _anyLanguage : languages[currentLanguageIndex + 1]);
		}

		_locale = nextLanguage.Key;
		_language = nextLanguage.Value;

		NotifyPropertyChanged("Language");
	}
	
	public void OnPrivacyToggle()
	{
		_isPublic = !_isPublic;
		NotifyPropertyChanged("PrivacyType");
	}
	
	public void OnSearchClicked()
	{
		string nameFilter = null;
		if (searchInput != null)
		{
			nameFilter = searchInput.value;
		}
		
		CloseDialog();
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
			// Returns a localization key for the On or Off label.
			return (_isPublic ? "AllianceManager_Filters_On" : "AllianceManager_Filters_Off");
		}
	}
	
	public bool MinMemberDecreaseEnabled
	{
		get
		{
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
}
