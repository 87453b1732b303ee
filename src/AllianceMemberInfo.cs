/*
 * Holds one alliance member's identity, roles and activity stats, built from a server member
 * model. Role checks are string lookups in Roles, which is never null after construction.
 * FriendInfo is created lazily, and assigning it raises FriendInfoChanged.
 */
using System;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using System.Collections.Generic;

/// <summary>
/// One co-op member's roles and stats; Roles comes straight from the server model and is empty
/// when built without a member.
/// </summary>
public class AllianceMemberInfo
{
	public event Action<AllianceMemberInfo> FriendInfoChanged;

	public const string kUnknownAllianceInfo = "??";

	public const string kLeaderLocKey = "RichProfile_Guild_Leader";
	public const string kModeratorLocKey = "RichProfile_Guild_Moderator";
	public const string kMemberLocKey = "RichProfile_Guild_Member";
	private Friend _friendInfo;
	public bool InvitedToLeader;
	public long Achievements;
	public long Stars;
	public long KnightsDonated;
	public long GiftsSent;
	public long PlayersThatLikeMe = 0;
	public int Orders;
	public int WcpPrevPts;
	public Dictionary<string, int> ChallengeScores; //weeknum:score
	public int MADBucket;
	public int LoginBucket;
	public int LevelBucket;
	public long lastActiveTimestamp;

	public string GuildId { get; private set;}

	public Friend FriendInfo
	{
		get
		{
			// Lazily creates an empty Friend, so the getter never returns null; this creation does
			// not raise FriendInfoChanged.
			if (_friendInfo == null)
			{
				_friendInfo = new Friend();
			}
			return _friendInfo;
		}
		set
		{
			_friendInfo = value;
			if (FriendInfoChanged != null)
			{
				FriendInfoChanged(this);
			}
		}
	}

	public string Id { get; private set; }
	public double JoinDateSeconds { get; private set; }
	public List<string> Roles { get; private set; }

	public bool IsActiveInThreshold(int seconds = AllianceManager.kSecondsPerTwoWeeks)
	{
		// Returns false when the last-active time or the server time is unknown. Example: server
		// time 10,000, last active 7,000, seconds 3,600 gives 3,000 <= 3,600, so true.
		if (lastActiveTimestamp <= 0)
		{
			return false;
		}

		if (NetStatus.ServerTime == -1)
		{
			return false;
		}

		return (NetStatus.ServerTime - lastActiveTimestamp) <= seconds;
	}

	public bool IsLeader
	{
		// Requires both LEADER and OWNER, while IsModerator checks only LEADER, so every leader
		// also counts as a moderator.
		get { return Roles.Contains("LEADER") && Roles.Contains("OWNER"); }
	}

	public bool IsModerator
	{
		get { return Roles.Contains("LEADER"); }
	}

	public bool IsRequestingMembership
	{
		get { return Roles.Contains("REQUESTER"); }
	}

	public bool IsInvitee
	{
		get { return Roles.Contains("INVITEE"); }
	}

	public bool IsMember
	{
		get { return Roles.Contains("MEMBER"); }
	}

	public bool IsCreator
	{
		get { return Roles.Contains("CREATOR"); }
	}

	public AllianceMemberInfo(string guildId, GuildMemberDataModel member, AllianceResultCallback metadataRefreshCallback = null)
	{
		this.GuildId = guildId;

		if (member != null)
		{
			this.Id = member.PlayerId;
			// A missing join date becomes 0.
			this.JoinDateSeconds = member.JoinDate ?? 0;
			// The model's list is stored by reference, so changes to one show in the other.
			this.Roles = member.Roles;
		}

		this.Roles = this.Roles ?? new List<string>();
		this.ChallengeScores = new Dictionary<string, int>(0);
	}
}
