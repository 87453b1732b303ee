/*
 * Shows one alliance member's row (leader icon, stars, knights donated, likes and the alliance
 * banner) and wires its more-options, like and picture buttons. Refresh decides what is
 * interactive. More-options appears only on rows of the local player's current alliance. The local
 * player's own row hides like and more-options, and the picture tap is disabled for the local
 * player and for zero-star members. More-options opens an admin sub-dialog kept in _dialog. The
 * picture opens a visit popup kept in _visitpanel, which is removed by CloseVisit, the callback
 * the popup invokes and OnDestroy also calls.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class AllianceV2MemberCard : AllianceV2CommonPlayerCard 
{
	public GameObject IsLeaderIcon;
	public UILabel StarsLabel;
	public UILabel KnightsDonatedLabel;
	public UILabel LikesLabel;
	public SVButtonCallDelegate MoreOptionsButton;
	public SVButtonCallDelegate LikeButton;
	public SVButtonCallDelegate PicButton;
	public GameObject LikedGroup; //highlighting like button
	public SVDialog SubPanelPrefab;
	public GameObject MiniContextPrefab;
	public GameObject MiniContextAnchor;
	public UISprite IconClub;
	
	/// <summary>
	/// Admin sub-dialog opened by MoreOptionsButton_Clicked; CloseMoreOptions closes it and resets
	/// this to null.
	/// </summary>
	private GameObject _dialog;
	/// <summary>
	/// Visit popup instance; while non-null, further picture taps are ignored.
	/// </summary>
	private GameObject _visitpanel;
	private bool _disableButtons = false;
	/// <summary>
	/// Invoked at the end of CloseMoreOptions when set.
	/// </summary>
	public Action MoreOptionsClosed = null;
	public bool DisableButtons
	{
		get
		{
			return _disableButtons;
		}
		// Setting false shows both buttons again, even ones Refresh hid for the local player's own
		// row.
		set
		{
			_disableButtons = value;
			MoreOptionsButton.gameObject.SetActive(!_disableButtons);
			LikeButton.gameObject.SetActive(!_disableButtons);
		}
	}


	/// <summary>
	/// Init
	/// </summary>
	void Awake()
	{		
		MoreOptionsButton.Clicked += MoreOptionsButton_Clicked;
		LikeButton.Clicked += LikeButton_Clicked;
		PicButton.Clicked += ShowVisitFarm_Clicked;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// False only removes the visit popup; the manager's dialog is left open.
		CloseVisit(false);
	}

	/// <summary>
	/// Refresh
	/// </summary>
	protected override void Refresh()
	{
		IsLeaderIcon.SetActive(IsLeader);			
		StarsLabel.text = WellezoConvert.ToStringInvariant(Stars);
		KnightsDonatedLabel.text = WellezoConvert.ToStringInvariant(KnightsDonated);
		LikesLabel.text = LocalizeNumberOfLikes(PlayersThatLikeMe);
		IconClub.SetSprite(_alliance.BannerIcon, false);
		
		// hide more options button if in my member list or hide like button if its mine
		if(AllianceManager.CurrentAlliance == null || (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id != this._alliance.Id))
		{
			MoreOptionsButton.gameObject.SetActive(false);
		}
		// The player ID is compared as invariant text, so PlayerId must use the same formatting as
		// SVGameManager.PlayerID.
		if (this.PlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
		{
			MoreOptionsButton.gameObject.SetActive(false);
			LikeButton.gameObject.SetActive(false);

			BoxCollider bc = PicButton.GetComponent<BoxCollider>();
			if (bc != null)
			{
				bc.enabled = false;
			}
		}
		else
		{
			// Zero-star members also get no visit tap, though their like button stays.
			if (this.Stars == 0)
			{
				BoxCollider bc = PicButton.GetComponent<BoxCollider>();
				if (bc != null)
				{
					bc.enabled = false;
				}
			}

			SocialManager socialManager = SocialManager.Instance;
			// PlayerId must be numeric text here, since Convert.ToInt64 throws FormatException
			// otherwise.
			if(socialManager != null && socialManager.IsLiked(Convert.ToInt64(this.PlayerId)))
			{
				LikeButton.gameObject.SetActive(false);
				LikedGroup.gameObject.SetActive(true);
				// A liked member whose count is still zero is shown as having one like, so the
				// label agrees with the highlighted like state.
				if (this.PlayersThatLikeMe == 0)
				{
					this.LikesLabel.text = this.LocalizeNumberOfLikes(1);
				}
			}
		}
		
	}
	
	#region EventHandle
	private void RefreshManager()
	{
		this.Manager.MyAlliancePanel.Refresh();
	}
	
	// reset the more options button on canceling.
	private void CancelledMoreOptions()
	{
		if (this.MoreOptionsButton != null)
			this.MoreOptionsButton.gameObject.SetActive(true);
	}
	
	// destroy our dialog and reset the moreoptions button on closing.
	private void CloseMoreOptions()
	{
		if (_dialog != null)
		{
			SVUIManager.Instance.CloseDialog(_dialog);
			this._dialog = null;
		}
		
		this.MoreOptionsButton.gameObject.SetActive(true);
		
		if (this.MoreOptionsClosed != null)
			MoreOptionsClosed();
	}
	
	// On MoreOptions CLicked event
	void MoreOptionsButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{	
		// If OpenDialog returns null, nothing else happens and the button stays visible.
		_dialog = SVUIManager.Instance.OpenDialog(this.SubPanelPrefab);
		if (_dialog != null)
		{
			AllianceV2MemberCardAdmin subpanel = _dialog.GetComponent<AllianceV2MemberCardAdmin>();
			if (subpanel)
			{
				// RefreshManager is the refresh callback, so ejecting a member repaints
				// MyAlliancePanel.
				subpanel.Setup(this._alliance, this.PlayerName, this.PlayerId, this.IsLeader, CancelledMoreOptions, RefreshManager);
				this.MoreOptionsButton.gameObject.SetActive(false);
			}
		}

	}	
	
	// close Visit
	private void CloseVisit(bool doingVisit)
	{
		if(_visitpanel != null)
		{
			Destroy(_visitpanel);
			_visitpanel = null;
		}

		// True comes from the popup's Visit button, so the manager's whole dialog closes before
		// the visit starts; false comes from tapping outside the popup.
		if (doingVisit)	
		{			
			// close this instance thats using static data.
			SVUIManager.Instance.CloseDialog(Manager.gameObject);
		}

	}
	
	// On ClickImageShowVisit Visit CLicked event
	void ShowVisitFarm_Clicked(SVButtonCallDelegate dispatchingComponent)
	{			
		if(_visitpanel == null)
		{
			// The popup is parented under MiniContextAnchor. Stars is passed as the friend's level
			// and CloseVisit as the close callback.
			_visitpanel = NGUITools.AddChild(this.MiniContextAnchor.gameObject, this.MiniContextPrefab);
			AllianceV2MemberCardVisit visitcomp = _visitpanel.GetComponent<AllianceV2MemberCardVisit>();
			if ( visitcomp )
			{
				visitcomp.Setup(this.PlayerName, this.PlayerId, this.PlayersThatLikeMe, this.PlayerPictureUrl, this.Stars, _alliance.Id, CloseVisit);
			}

		}
	}

	
	
	#endregion
	
	#region Commands
	
	// Do Like on member
	void LikeButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{	
		FriendAppendBlobManager instance = FriendAppendBlobManager.Instance;
		
		// The UI changes only when the manager exists and LikePlayer returns true.
		if (instance != null && instance.LikePlayer(Convert.ToInt64(this.PlayerId), null))
		{
			LikeButton.gameObject.SetActive(false);
			LikedGroup.gameObject.SetActive(true);
			// Example: 4 likes shown becomes 5. PlayersThatLikeMe itself is unchanged, so a later
			// Refresh relies on the liked-state check instead.
			this.LikesLabel.text = this.LocalizeNumberOfLikes(this.PlayersThatLikeMe + 1);
		}
	}
	#endregion
	
	#region Helpers

	string LocalizeNumberOfLikes(long count)
	{
		// The noun token gets the count cast to int; the full string receives both the long count
		// and that token.
		ILocalizerToken localizeNoun = ZLoc.TK("Dialogs", "AllianceCommon_Likes_Noun", string.Empty, (int)count);
		return ZLoc.T2("Dialogs", "AllianceCommon_Likes", 
			new object[]{"count", count, "likes", localizeNoun});
	}
	
	public void SetScrollableHitZone(GameObject hitZone)
	{
		if (hitZone != null)
		{
			// Enable scrolling by forwarding mouse events to scrollable zone
			BoxCollider[] personalCollidersToScrollIt = GetComponentsInChildren<BoxCollider>();
			foreach (BoxCollider bc in personalCollidersToScrollIt)
			{
				UIForwardEvents forwardPress = bc.gameObject.AddComponent<UIForwardEvents>();
				forwardPress.onPress = forwardPress.onDrag = true;
				forwardPress.target = hitZone;
			}
		}
	}
	#endregion

	public void OpenRichProfile(){
		// Members not found through SocialManager get no profile and the call returns silently;
		// otherwise the dialog receives the Friend and this card's alliance.
		Friend friend = SocialManager.Instance.GetFriendByPID(PlayerId, false);

		if (friend == null){
			return;
		}

		RichProfileDialog profile = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (profile != null){
			profile.Initialize(null, new object[] { friend, _alliance });
		}
	}
}
