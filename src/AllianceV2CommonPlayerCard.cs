using UnityEngine;

/// <summary>
/// Shared part of the cards that show one player of an alliance. SetPlayerInfo stores the
/// player's figures and calls Refresh, which each card uses to update its own widgets.
/// </summary>
public abstract class AllianceV2CommonPlayerCard : MonoBehaviour
{
	public UILabel NameLabel;

	public AllianceV2ManagerDialog Manager;

	protected AllianceInfo _alliance;

	private AllianceMemberInfo _member;

	public string PlayerId { get; private set; }
	public string PlayerName { get; private set; }
	public string PlayerPictureUrl { get; private set; }
	public long Stars { get; private set; }
	public long KnightsDonated { get; private set; }
	public long PlayersThatLikeMe { get; private set; }
	public bool IsFriend { get; private set; }
	public bool IsLeader { get; private set; }
	public bool IsRequest { get; private set; }

	public void SetPlayerInfo(AllianceMemberInfo player)
	{
		SetPlayerInfo(player, _alliance);
	}

	/// <summary>
	/// Follows the member's friend info, so the name and picture update when it arrives later.
	/// </summary>
	public void SetPlayerInfo(AllianceMemberInfo player, AllianceInfo alliance)
	{
		_alliance = alliance;
		if (_member != null)
		{
			_member.FriendInfoChanged -= OnFriendInfoChanged;
		}
		_member = player;
		_member.FriendInfoChanged += OnFriendInfoChanged;
		OnFriendInfoChanged(player);
	}

	public virtual void SetPlayerInfo(string playerId, string name, string pictureUrl, long stars, long knightsDonated, long likes, bool isFriend, bool isLeader, bool isRequest)
	{
		PlayerId = playerId;
		PlayerName = name;
		PlayerPictureUrl = pictureUrl;
		Stars = stars;
		KnightsDonated = knightsDonated;
		PlayersThatLikeMe = likes;
		IsFriend = isFriend;
		IsLeader = isLeader;
		IsRequest = isRequest;
		if (NameLabel != null)
		{
			NameLabel.text = name;
		}
		Refresh();
	}

	private void OnFriendInfoChanged(AllianceMemberInfo player)
	{
		Friend friend = player.FriendInfo;
		SetPlayerInfo(player.Id, friend.FarmName, friend.Picture, player.Stars, player.KnightsDonated,
		              player.PlayersThatLikeMe, friend.isFriend, player.IsLeader, player.IsRequestingMembership);
	}

	protected virtual void Refresh()
	{
	}

	protected virtual void OnDestroy()
	{
		if (_member != null)
		{
			_member.FriendInfoChanged -= OnFriendInfoChanged;
			_member = null;
		}
	}
}
