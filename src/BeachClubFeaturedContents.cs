/*
 * Shows a list of featured clubs and a separate club-of-the-moment cell. Each Initialize or
 * refresh clears the list and, unless a request is already pending, asks AllianceManager for up to
 * 20 featured alliances. The callback stores them, rebuilds the club-of-the-moment cell when its
 * id changed, moves to ViewResults and resets the scroll view at end of frame through the parent's
 * coroutine runner. CurrentState notifies listeners only when its value actually changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeachClubFeaturedContents : BeachClubBaseContents
{
	public enum ViewState
	{
		Default = 0,
		Searching,
		ViewResults,
	}

	public BeachClubInfoCell featuredMomentPrefab;
	
	[SerializeField]
	protected GameObject clubOfTheMomentAnchor = null;
	
	[SerializeField]
	protected UIScrollView ScrollView;
	
	private List<AllianceInfo> _featuredClubs;
	private int _numFeaturedClubs = 20;
	
	private bool _fetchingFeatured = false;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_featuredClubs = new List<AllianceInfo>(_numFeaturedClubs);
		RefreshContents();
	}
	
	public override void RefreshContents()
	{
		// Writes the field directly, so no change notification is sent for Default.
		_currentState = ViewState.Default;
		
		UpdateFeaturedClubs();
	}
	
	private void UpdateFeaturedClubs()
	{
		_featuredClubs.Clear();
		// A call made while a request is pending clears the list without sending another request;
		// the pending callback refills it.
		if (!_fetchingFeatured)
		{
			_fetchingFeatured = true;
			CurrentState = ViewState.Searching;
			AllianceManager.FeaturedAlliances(_numFeaturedClubs, delegate(bool result, List<AllianceInfo> alliances) 
			{
				// On failure the list stays empty, but the state still moves to ViewResults.
				if (result) 
				{
					_featuredClubs.AddRange(alliances);
					NotifyPropertyChanged("FeaturedClubs");
				}
				
				UpdateFeaturedAtTheMoment();

				CurrentState = ViewState.ViewResults;
				_fetchingFeatured = false;
				_parentViewModel.StartCoroutine(DelayedResetPosition());
			});
		}
	}
	
	private string clubIdFeaturedAtTheMoment;
	private void UpdateFeaturedAtTheMoment()
	{
		// The cell is built only when the club of the moment's id differs from the last one shown.
		if (AllianceManager.GuildOfTheMoment != null && clubIdFeaturedAtTheMoment != AllianceManager.GuildOfTheMoment.GuildId && clubOfTheMomentAnchor != null) 
		{
			clubIdFeaturedAtTheMoment = AllianceManager.GuildOfTheMoment.GuildId;
			
			//static diplay
			BeachClubInfoCell BetaTag = SVUIManager.Instance.CreateUIElement<BeachClubInfoCell>(featuredMomentPrefab.gameObject);
			BetaTag.Initialize(this, new AllianceInfo(AllianceManager.GuildOfTheMoment));
			BetaTag.transform.parent = clubOfTheMomentAnchor.transform;
			BetaTag.transform.localPosition = featuredMomentPrefab.transform.localPosition;
			BetaTag.transform.localScale = featuredMomentPrefab.transform.localScale;
		}
	}
	
	private IEnumerator DelayedResetPosition()
	{
		yield return new WaitForEndOfFrame();
		if (ScrollView != null)
		{
			ScrollView.ResetPosition();
		}
	}
	
	public override void ViewClubInfo(AllianceInfo alliance)
	{
		StatManager.Instance.TrackCount ("game_actions", "beach_club", "featured_co-op", "select", alliance.Id, 1);
		base.ViewClubInfo(alliance);
	}
	
	public AllianceInfo[] FeaturedClubs
	{
		get { return _featuredClubs.ToArray(); }
	}

	private ViewState _currentState;
	
	public ViewState CurrentState
	{
		get { return _currentState; }
		private set
		{
			if (_currentState != value)
			{
				_currentState = value;
				NotifyPropertyChanged("CurrentState");
			}
		}
	}
}
