using System;
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Zdk;
using Wellezo.Zdk.Services;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.GuildsModelV2;

public class BeachClubInfoCell : ViewModelBase
{
	#region private variables
	private const int kMaxWrrAverage = 50000;
	private const string kUnknownAllianceInfo = "??";

	private const string kAllianceSimilarToLevel    = "AllianceManager_AllianceCell_SimilarLevel";

	private const string kAllianceLookingForActive  = "AllianceManager_AllianceCell_LookingForActive";
	private const string kAllianceSuperSocial       = "AllianceManager_AllianceCell_SuperSocial";
	private const string kAllianceSuperHelpful      = "AllianceManager_AllianceCell_SuperHelpful";
	private const string kAllianceSuperAccomplished = "AllianceManager_AllianceCell_SuperAccomplished";
	private const string kAllianceBeachBuddies      = "AllianceManager_AllianceCell_BeachBuddies";

	private const string kAllianceNew           = "AllianceManager_AllianceCell_New";
	private const string kAllianceBestMatch     = "AllianceManager_ClubInfo_BestMatch";

	#endregion

	#region member variables
	private BeachClubBaseContents _parentViewModel;

	private AllianceInfo _allianceInfo;
	private bool _isFeatured = false;
	private bool _showSubText = true;

	private BeachClubJoinContents.ViewState _parentViewState;
	private bool _isFirst = false;
	#endregion

	#region public functions

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_parentViewModel = parent as BeachClubBaseContents;
		// Featured parents switch the sub text and badge to the stat and new-club rules.
		_isFeatured = parent as BeachClubFeaturedContents != null;

		var joinContent = (parent as BeachClubJoinContents);
		if (joinContent != null)
		{
			// The state is read once here, so a later change in the join view is not picked up by
			// this cell.
			_parentViewState = joinContent.CurrentState;
		}

		if (models != null && models.Length > 0 && models[0] is AllianceInfo)
		{
			_allianceInfo = models[ 0 ] as AllianceInfo;
		}

		NotifyAllPropertiesChanged();
	}

	private new void Start()
	{
		UIGrid grid = transform.parent.GetComponent<UIGrid>();
		// Marks the cell that is child 0 of the parent grid; BadgeActive uses this for the
		// best-match badge on the default join view.
		if(grid != null && grid.GetChild(0) == gameObject.transform)
		{
			_isFirst = true;
		}
	}

	public void OnCellClicked()
	{
		if (_parentViewModel != null)
		{
			_parentViewModel.ViewClubInfo(AllianceInfo);
		}
	}
	#endregion

	#region public properties

	/// <summary>
	/// Data for the displayed Alliance
	/// </summary>
	public AllianceInfo AllianceInfo
	{
		get { return _allianceInfo; }
		set { _allianceInfo = value; NotifyAllPropertiesChanged(); }
	}
	
	/// <summary>
	/// Name of the Alliance
	/// Bound in the UI.
	/// </summary>
	public string ClubName
	{
		get 
		{
			if (_allianceInfo == null)
			{
				return kUnknownAllianceInfo;
			}
			
			return _allianceInfo.Name;
		}
	}
	
	/// <summary>
	/// Motto of the Alliance (if exists), otherwise string.Empty
	/// Bound in the UI
	/// </summary>
	public string ClubMotto
	{
		get 
		{
			string motto = string.Empty;
			if (_allianceInfo != null && !string.IsNullOrEmpty(_allianceInfo.Description))
			{
				motto = _allianceInfo.Description.Trim();
			}

			return motto;
		}
	}

	/// <summary>
	/// Text to display for the SubText Label, with priorities for keys
	/// </summary>
	public string ClubSubTextLocKey
	{
		get 
		{
			// Non-featured cells always use the similar-level key; featured ones start from
			// looking-for-active.
			string clubSubTextKey = kAllianceSimilarToLevel;
		
			if (_isFeatured)
			{
				List<string> statHolder = new List<string>();
				clubSubTextKey = kAllianceLookingForActive;
				
				// The _allianceInfo reads here assume featured cells always get an AllianceInfo; a
				// null one would throw.
				if (_allianceInfo.Achievements > 200)
				{
					statHolder.Add(kAllianceSuperAccomplished);
				}
				
				if (_allianceInfo.GiftsSent > 300)
				{
					statHolder.Add(kAllianceSuperSocial);
				}
				
				 if (_allianceInfo.KnightsDonated > 100)
				{
					statHolder.Add(kAllianceSuperHelpful);
				}
				
				// Beach buddies outrank the stat keys; otherwise one qualifying stat is picked at
				// random, so the text can differ between reads.
				if (_allianceInfo.MembersThatAreBeachBuddies.Count > 1)
				{
					clubSubTextKey = kAllianceBeachBuddies;
				}
				else if (statHolder.Count > 0)
				{
					Shuffle.InPlaceShuffle(statHolder);
					clubSubTextKey = statHolder[0];
				}
			}
			
			return clubSubTextKey;
		}
	}
	
	/// <summary>
	/// If the sub text label will be shown or not
	/// </summary>
	public bool ShowSubTextLabel
	{
		get
		{
			return _showSubText;
		}

		set 
		{
			if (value != _showSubText)
			{
				_showSubText = value;
				NotifyPropertyChanged("ShowSubTextLabel");
			}
		}
	}

	/// <summary>
	/// Returns text representing the current wRR needed to join the club
	/// </summary>
	public string WeeklyWRRPoints
	{
		get
		{
			var wrrAverageOverAllMembers = 0;

			// With no info or zero members the average stays 0, so no division by zero.
			if (_allianceInfo != null &&
				_allianceInfo.MemberCount > 0)
			{
				// Integer division of last period's points by member count, capped. Example:
				// 120000 points over 4 members gives 30000; 400000 over 4 is capped to 50000.
				wrrAverageOverAllMembers = (int)Math.Min(kMaxWrrAverage, _allianceInfo.WcpPrevPts / _allianceInfo.MemberCount);
			}

			// The "+" marks a capped value; the nonzero test keeps a plain 0 from getting it.
			return LocaleFormatter.formatNumber(wrrAverageOverAllMembers, "number", false) +                                   
					((wrrAverageOverAllMembers == kMaxWrrAverage && wrrAverageOverAllMembers != 0) ? "+" : string.Empty);
		}
	}

	/// <summary>
	/// If the club is joinable publically or not
	/// </summary>
	public bool IsPrivate
	{
		get 
		{ 
			if (_allianceInfo == null) 
			{
				// Without data the club counts as private.
				return true;
			}
			
			return _allianceInfo.InviteStatus == GuildInviteStatus.CLOSED; 
		}
	}

	/// <summary>
	/// The banner icon for the Club
	/// </summary>
	public string ClubIcon
	{
		get
		{
			// Fallback banner used when none is given or it is empty.
			string clubIcon = "alliancesFlag_01_maxi";
			if (_allianceInfo != null && !string.IsNullOrEmpty(_allianceInfo.BannerIcon))
			{
				clubIcon = _allianceInfo.BannerIcon;
			}
			return clubIcon;
		}
	}

	/// <summary>
	/// number of members, 0 if invalid
	/// </summary>
	public string NumMembers
	{
		get 
		{ 
			if (_allianceInfo == null) 
			{
				return kUnknownAllianceInfo; 
			}
			
			return WellezoConvert.ToStringInvariant(_allianceInfo.MemberCount);
		}
	}
	
	/// <summary>
	/// string max members the club could have
	/// </summary>
	public string MaxMembers
	{
		get { return WellezoConvert.ToStringInvariant(AllianceManager.MaximumMembersPerAlliance); }
	}
	
	/// <summary>
	/// The ISO 639-1 code for the language of the Club
	/// </summary>
	public string Language
	{
		get 
		{ 
			string langValue = string.Empty;
			ZLocManager zmanager = ZLocManager.Instance;
			if (zmanager != null 
				&& _allianceInfo != null 
				&& ZLocManager._languageLocaleTranslation.ContainsKey(_allianceInfo.Language))
			{
				langValue = "(" + ZLocManager._languageLocaleTranslation[_allianceInfo.Language] + ")";
			}
			return langValue;
		}
	}
	
	/// <summary>
	/// The hover text to show in the badge (if the badge is active)
	/// </summary>
	public string BadgeTextLocKey
	{
		get
		{
			string textKey = kAllianceBestMatch;
		
			// The new-club key applies only to featured cells; everything else uses best match.
			if (_isFeatured && _allianceInfo.isNew)
			{
				textKey = kAllianceNew;
			}
			
			return textKey;
		}
	}
	
	/// <summary>
	/// Whether or not to activate the badge
	/// </summary>
	public bool BadgeActive
	{
		get
		{
			bool active = false;
			
			if (_isFeatured)
			{
				active = _allianceInfo.isNew;
			}
			else
			{
				// Only the first non-featured cell shows the best-match badge, and only in the
				// default view state.
				active = _isFirst && _parentViewState == BeachClubJoinContents.ViewState.Default;
			}
			
			return active;
		}
	}
	#endregion
}
