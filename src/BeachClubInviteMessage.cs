/*
 * Presents a club invite as an inbox message, taking sender, ids and expiry from the invite and
 * its linked conversation message. It is active only while ReplyTo is zero or below, the invite is
 * unexpired and the sender could be resolved; the constructor starts the sender lookup.
 */
using System;

public class BeachClubInviteMessage : BaseInboxMessage
{
	private AllianceInviteManager.Invite _invite;

	public override Friend Sender
	{
		get
		{
			return (_invite == null) ? null : SocialManager.Instance.GetFriendByPID(SenderId);
		}
	}

	public override string SenderId
	{
		get
		{
			return (_invite == null) ? null : _invite.SenderPlayerId;
		}
	}

	public override bool IsActive
	{
		get
		{
			// HasExpired counts the -1 from SecondsUntilExpiration as expired, so an invite
			// without a linked message is never active.
			return _invite != null && _invite.ReplyTo <= 0 && !HasExpired && !base.CouldNotFindSender;
		}
	}

	public override string MessageId
	{
		get
		{
			return (_invite == null || _invite.CorrespondingMessage == null) ? "clubinvite_unknown" : ("clubinvite_" + _invite.CorrespondingMessage.ConversationID + "_" + _invite.CorrespondingMessage.MessageID);
		}
	}

	public override string GenericIdentifier
	{
		get
		{
			return (_invite == null || _invite.CorrespondingMessage == null) ? "clubinvite_generic_unknown" : ("clubinvite_" + _invite.CorrespondingMessage.ConversationID);
		}
	}

	public override int Priority
	{
		get
		{
			return 1;
		}
	}

	public AllianceInviteManager.Invite Invite
	{
		get
		{
			return _invite;
		}
	}

	public int SecondsUntilExpiration
	{
		get
		{
			if (_invite == null || _invite.CorrespondingMessage == null)
			{
				return -1;
			}
			// CreationTime is read as Unix seconds, and the factor 10,000,000 turns it into
			// 100-nanosecond TimeSpan ticks. For example, an invite created 600 s ago with a TTL
			// of 3600 returns 3000.
			long ticks = (long)_invite.CorrespondingMessage.CreationTime * 10000000L;
			TimeSpan value = new TimeSpan(ticks);
			DateTime value2 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + value;
			DateTime dateTime = value2.ToLocalTime();
			DateTime dateTime2 = SVTime.ToLocalDateTime(SVTime.CurrentUnix());
			TimeSpan value3 = dateTime2 - dateTime;
			int num = (int)value3.TotalSeconds;
			return AllianceInviteManager.ClubInviteTTL - num;
		}
	}

	private bool HasExpired => SecondsUntilExpiration < 0;

	public BeachClubInviteMessage(AllianceInviteManager.Invite invite)
	{
		_invite = invite;
		TryPrimeSender();
	}
}
