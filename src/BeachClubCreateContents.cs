/*
 * Form for creating a new club or editing the player's current one, backed by local fields that
 * the buttons change and the bound properties expose. RefreshContents, called from Initialize,
 * seeds the fields from the current alliance when there is one and from defaults otherwise, and
 * locks the name input while editing. The level buttons step within bounds and the language
 * buttons wrap around. Create and Save hand the collected values to the parent view model, passing
 * the inverted public flag as the private flag.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.GuildsModelV2;

public class BeachClubCreateContents : BeachClubBaseContents
{
	[SerializeField]
	protected UIInput nameInput;
	
	[SerializeField]
	protected UIInput descriptionInput;
	
	/// <summary>
	/// The step buttons keep this between the eligibility level and the player's own level.
	/// </summary>
	private int _minimumLevel;

	private bool _creating;

	private bool _isPublic = true;
    
	/// <summary>
	/// Display name of the language; _locale holds the matching key of the locale-to-language
	/// table.
	/// </summary>
	private string _language = "English";

	private string _locale = string.Empty;

	private string _flagSpriteName = "alliancesFlag_01_maxi";

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		this.RefreshContents();
	}

	public override void RefreshContents()
	{
		AllianceInfo alliance = AllianceManager.CurrentAlliance;

		// Get the default language - it will be one of our supported game languages
		ZLocManager zLocManager = ZLocManager.Instance;
		if (zLocManager != null)
		{
			// An alliance language that the table does not know is ignored; an empty locale then
			// falls back to the game's current locale.
			if (alliance != null && ZLocManager._languageLocaleTranslation.ContainsKey(alliance.Language))
			{
				this._locale = alliance.Language;
			}
			
			if(this._locale == string.Empty)
			{
				this._locale = zLocManager.Locale;
			}
			
			// If the locale is still not in the table, _language keeps its previous value, which
			// starts as English.
			if (ZLocManager._languageLocaleTranslation.ContainsKey(this._locale))
			{
				this._language = ZLocManager._languageLocaleTranslation[this._locale];
			}
		}

		//default loc is set for the creation path
		this._minimumLevel = (alliance != null) ? (int)alliance.LevelRequirement : AllianceManager.AllianceEligibilityLevel;

		// Only a CLOSED alliance counts as private; new clubs default to public.
		this._isPublic = (alliance != null && alliance.InviteStatus == GuildInviteStatus.CLOSED) ? false : true;

		//default Sprite name is set for the creation path
		this._flagSpriteName = (alliance != null) ? alliance.BannerIcon : "alliancesFlag_01_maxi";

		this.nameInput.value = (alliance != null) ? alliance.Name : string.Empty;
		this.nameInput.enabled = (alliance == null);

		this.descriptionInput.value = (alliance != null) ? alliance.Description : string.Empty;

		this.NotifyAllPropertiesChanged();
	}

	public void OnMinimumLevelDecreaseButtonClicked()
	{
		// Example: with eligibility level 10, decreasing from 10 gives 9, which is clamped back to
		// 10.
		this._minimumLevel--;
		this._minimumLevel = Mathf.Max(this._minimumLevel, AllianceManager.AllianceEligibilityLevel);
		this.NotifyPropertyChanged("MinimumLevel");
		this.NotifyPropertyChanged("MinimumLevelDecreaseEnabled");
		this.NotifyPropertyChanged("MinimumLevelIncreaseEnabled");
	}

	public void OnMinimumLevelIncreaseButtonClicked()
	{
		this._minimumLevel++;
		// Example: at player level 25, increasing from 25 gives 26, which is clamped back to 25.
		this._minimumLevel = Mathf.Min(this._minimumLevel, SVLevelManager.Instance.Level);
		this.NotifyPropertyChanged("MinimumLevel");
		this.NotifyPropertyChanged("MinimumLevelDecreaseEnabled");
		this.NotifyPropertyChanged("MinimumLevelIncreaseEnabled");
	}

	public void OnLanguageIndexDecreaseButtonClicked()
	{
		System.Collections.Generic.KeyValuePair<string, string>[] tempArray = System.Linq.Enumerable.ToArray<System.Collections.Generic.KeyValuePair<string, string>>(ZLocManager._languageLocaleTranslation);
		if (tempArray == null || tempArray.Length < 1)
		{
			return;
		}

		// If the current language is not found, index 0 is assumed, so this step wraps to the last
		// entry.
		var currentIndex = 0;
		for(var index = 0; index < tempArray.Length; index++)
		{
		   if(this._language == tempArray[index].Value)
		   {
			    currentIndex = index;
				break;
		   }
		}
			
		// Steps back one entry, wrapping from the first to the last; the order is whatever
		// enumeration of the table yields.
		var value = (currentIndex == 0)? tempArray[tempArray.Length - 1] : tempArray[currentIndex - 1];
		this._locale = value.Key;
		this._language = value.Value;

		this.NotifyPropertyChanged("Language");
	}

	public void OnLanguageIndexIncreaseButtonClicked()
	{
		System.Collections.Generic.KeyValuePair<string, string>[] tempArray = System.Linq.Enumerable.ToArray<System.Collections.Generic.KeyValuePair<string, string>>(ZLocManager._languageLocaleTranslation);
		if (tempArray == null || tempArray.Length < 1)
		{
			return;
		}

		var currentIndex = 0;
		for(var index = 0; index < tempArray.Length; index++)
		{
		   if(this._language == tempArray[index].Value)
		   {
			    currentIndex = index;
				break;
		   }
		}
			
		// Steps forward one entry, wrapping from the last back to the first; an unknown language
		// starts from index 0, so it lands on the second entry, or on the first when the table has
		// only one.
		var value = (currentIndex == tempArray.Length-1)? tempArray[0] : tempArray[currentIndex+1];
		this._locale = value.Key;
		this._language = value.Value;
		
		this.NotifyPropertyChanged("Language");
	}

	public void OnPrivacyToggle()
	{
		this._isPublic = !this._isPublic;
		this.NotifyPropertyChanged("PrivacyType");
	}

	public void OnChangeClicked()
	{
	    BeachClubSelectFlagDialog dialog = SVUIManager.Instance.OpenCustomDialog<BeachClubSelectFlagDialog>();
	    if (dialog != null)
	    {
	        dialog.Initialize(this, null);
	    }
	}

	/// <summary>
	/// Stores the chosen flag sprite and refreshes its binding; besides RefreshContents, this is
	/// the only place the flag changes.
	/// </summary>
	public void OnSetGuildIcon(string iconName)
	{
	    this._flagSpriteName = iconName;
	    this.NotifyPropertyChanged("FlagIconName");
	}

	public void OnCreateClicked()
	{
		// The private flag is the inverse of _isPublic; name and description come straight from
		// the inputs.
		this._parentViewModel.CreateAlliance(this.nameInput.value, this.descriptionInput.value, this._flagSpriteName, this._minimumLevel, this._locale, !this._isPublic);
	}

	public void OnSaveClicked()
	{
		// Builds the list of edited fields for the stat event, for example "Description, Language"
		// when only those two changed; CurrentAlliance is read here without a null check, so the
		// player must be in an alliance.
		string changeList = string.Empty;
		if(AllianceManager.CurrentAlliance.Description != this.descriptionInput.value)
		{
			changeList += "Description";
		}
		if(AllianceManager.CurrentAlliance.BannerIcon != this._flagSpriteName)
		{
			changeList += ", BannerIcon";
		}
		if(AllianceManager.CurrentAlliance.LevelRequirement != this._minimumLevel)
		{
			changeList += ", LevelRequirement";
		}
		if(AllianceManager.CurrentAlliance.Language != this._locale)
		{
			changeList += ", Language";
		}
		// For this comparison the form's public flag maps to OPEN and private maps to CLOSED.
		if(AllianceManager.CurrentAlliance.InviteStatus != ((this._isPublic) ? GuildInviteStatus.OPEN : GuildInviteStatus.CLOSED))
		{
			changeList += ", InviteStatus";
		}
		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "edit", AllianceManager.CurrentAlliance.Id, changeList, 1);
		this._parentViewModel.EditAllianceInfo(this.descriptionInput.value, this._flagSpriteName, this._minimumLevel, this._locale, !this._isPublic);
	}

	public void OnCreateInputChanged()
	{
		this.NotifyPropertyChanged("CreateEnabled");
	}

	public bool IsInAlliance
	{
		get{return (AllianceManager.CurrentAlliance != null);}
	}

	public string PrivacyType
	{
		get{return (this._isPublic) ? "AllianceManager_CreateTab_Public" : "AllianceManager_CreateTab_Private";}
	}

	public string MinimumLevel
	{
		get{return this._minimumLevel.ToStringInvariant();}
	}

	public string Language
	{
		get{return this._language;}
	}

	public bool IsCreatingGuild
	{
		get{return this._creating;}
	}

	public string FlagIconName
	{
		get{return this._flagSpriteName;}
	}

	public string AllianceCreationCost
	{
		get {return AllianceManager.AllianceCreationCost.ToStringInvariant();}
	}

	public bool MinimumLevelDecreaseEnabled
	{
		get {return this._minimumLevel > AllianceManager.AllianceEligibilityLevel;}
	}

	public bool MinimumLevelIncreaseEnabled
	{
		get {return this._minimumLevel < SVLevelManager.Instance.Level;}
	}

	public bool CreateEnabled
	{
		get 
		{
			return (this.nameInput != null && !string.IsNullOrEmpty(this.nameInput.value));
		}
	}

	public bool CanCreateClub
	{
		get
		{
			// Without a BeachClubMinCreateLevel setting, the eligibility level is the creation
			// threshold.
			ProtoSetting setting = SVProtoDatabase.GetSetting("BeachClubMinCreateLevel");
			int minCreateLevel = (setting != null) ? (int)setting : AllianceManager.AllianceEligibilityLevel;
			return (SVLevelManager.Instance.Level >= minCreateLevel);
		}
	}

	public string CreateClubLockedText
	{
		get
		{
			ProtoSetting setting = SVProtoDatabase.GetSetting("BeachClubMinCreateLevel");
			int minCreateLevel = (setting != null) ? (int)setting : AllianceManager.AllianceEligibilityLevel;
			// Uses the same threshold as CanCreateClub, inserted into the locked message as the
			// level argument.
			return ZLoc.T2("Dialogs", "AllianceManager_CreateTab_Locked", new object[] {"level", minCreateLevel});
		}
	}
}
