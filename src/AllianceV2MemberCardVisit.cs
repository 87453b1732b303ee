/*
 * Shows a small popup offering to visit a member's farm. Setup builds a Friend from the passed
 * values and adds a full-screen collider with a UIButtonMessage, so a tap anywhere outside the
 * popup calls DismissMenu, which reports false. The Visit button reports true, then asks
 * NeighborVisitManager for a delayed visit. The owning card closes the popup through that
 * callback.
 */
using System;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Zdk;

public class AllianceV2MemberCardVisit : MonoBehaviour
{
	public SVButtonCallDelegate VisitButton;
	
	private Friend _friend;
	private BoxCollider _containerCollider;
	private Action<bool> _callback;
	/// <summary>
	/// Init
	/// </summary>
	private void Awake()
	{		
		VisitButton.Clicked += VisitButton_Clicked;

	}

	public void Setup(string name, string playerID, long likes, string picUrl, long level, string guildId, Action<bool> callback)
	{

		_friend = new Friend(null);
        _friend.PlayerID = playerID;
        _friend.NumLikes = (int)likes;
        _friend.Picture = picUrl;
        _friend.Level = (int)level;
        _friend.FarmName = name;
		_friend.HasName = false;
		_friend.GuildId = guildId;

		_callback = callback;
		
		// Screen-sized so that any tap outside the popup lands on this collider.
		_containerCollider = SVPhysicsHelper.AddCollider<BoxCollider>(this.gameObject, false);
		_containerCollider.size = SVUIManager.Instance.FullScreenDimensions;
		_containerCollider.center = new Vector3(0,0,-12);

		UIButtonMessage ubm = this.gameObject.AddComponent<UIButtonMessage>();
		ubm.target = this.gameObject;
		ubm.functionName = "DismissMenu";
	}

	private void OnDestroy()
	{
		_containerCollider = null;
	}
	
	private void DismissMenu()
	{
		
		if (_callback != null)
		{
			_callback(false);
		}
		
	}


	#region EventHandle
	

	// On VisitButton CLicked event
	void VisitButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{	
		if (_callback != null)
		{
			_callback(true);
		}        
		// The callback runs first, so the owner may destroy this popup before the visit is queued.
		NeighborVisitManager.Instance.DelayedVisit(_friend, "beach_club");
	}
	
	#endregion
}
