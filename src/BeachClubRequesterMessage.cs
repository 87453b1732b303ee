/*
 * Presents a pending membership request to the current club as an inbox message. Its ids combine
 * the current alliance id with the requester's id, and it stays active while a club is current,
 * the sender resolved and the message unread; the constructor starts the sender lookup.
 */
using System;

public class BeachClubRequesterMessage : BaseInboxMessage
{
	private AllianceMemberInfo _memberInfo;

	public override Friend Sender
	{
		get
		{
			return (_memberInfo == null) ? null : SocialManager.Instance.GetFriendByPID(SenderId);
		}
	}

	public override string SenderId
	{
		get
		{
			return _memberInfo?.Id;
		}
	}

	public override bool IsActive
	{
		get
		{
			return AllianceManager.CurrentAlliance != null && _memberInfo != null && !base.CouldNotFindSender && !base.HasBeenRead;
		}
	}

	public override string MessageId
	{
		get
		{
			// The id embeds the current alliance id, so the same request gets a different
			// MessageId, and therefore a different alert, if the current alliance changes.
			return (AllianceManager.CurrentAlliance == null || _memberInfo == null) ? "clubrequest_unknown" : ("clubrequest_" + AllianceManager.CurrentAlliance.Id + "_" + _memberInfo.Id);
		}
	}

	public override string GenericIdentifier
	{
		get
		{
			return (AllianceManager.CurrentAlliance != null) ? ("clubrequest_" + AllianceManager.CurrentAlliance.Id) : "clubrequest_generic_unknown";
		}
	}

	public override int Priority
	{
		get
		{
			return 1;
		}
	}

	public AllianceMemberInfo MemberInfo
	{
		get
		{
			return _memberInfo;
		}
	}

	public int SecondsUntilExpiration
	{
		get
		{
			if (_memberInfo == null || !_memberInfo.IsRequestingMembership)
			{
				return -1;
			}
			// JoinDateSeconds is read as Unix seconds. The result is ClubRequestTTL minus the
			// elapsed seconds, or -1 when the member is not requesting membership.
			TimeSpan value = TimeSpan.FromSeconds((long)_memberInfo.JoinDateSeconds);
			DateTime value2 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + value;
			DateTime dateTime = value2.ToLocalTime();
			DateTime dateTime2 = SVTime.ToLocalDateTime(SVTime.CurrentUnix());
			TimeSpan value3 = dateTime2 - dateTime;
			int num = (int)value3.TotalSeconds;
			return AllianceInviteManager.ClubRequestTTL - num;
		}
	}

	private bool HasExpired => SecondsUntilExpiration < 0;

	public BeachClubRequesterMessage(AllianceMemberInfo memberInfo)
	{
		_memberInfo = memberInfo;
		TryPrimeSender();
	}
}
