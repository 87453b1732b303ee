/*
 * Base for inbox entries: subclasses supply the sender, ids and whether the entry is active. The
 * base tracks read state by adding or removing an alert keyed by MessageId, fetches sender data on
 * demand, and sorts entries by Priority.
 */
using System;
using System.Collections.Generic;

public abstract class BaseInboxMessage : IComparable<BaseInboxMessage>
{
	public virtual int Priority
	{
		get
		{
			return -1;
		}
	}

	public bool HasBeenRead
	{
		get;
		private set;
	}

	public bool CouldNotFindSender
	{
		get;
		private set;
	}

	public abstract Friend Sender
	{
		get;
	}

	public abstract string SenderId
	{
		get;
	}

	public abstract bool IsActive
	{
		get;
	}

	public abstract string MessageId
	{
		get;
	}

	public abstract string GenericIdentifier
	{
		get;
	}

	public virtual void NotifyUnread()
	{
		HasBeenRead = false;
		SVAlertManager.AddAlert(MessageId, "inboxMessages");
	}

	public virtual void MarkRead()
	{
		HasBeenRead = true;
		SVAlertManager.RemoveAlertById(MessageId);
	}

	public virtual void MarkOpened()
	{
	}

	/// <summary>
	/// Runs only when Sender is unknown and SenderId exists, so otherwise callback is not invoked
	/// at all. If the fetch still yields no Sender, CouldNotFindSender is set, and subclasses use
	/// that flag to deactivate the message.
	/// </summary>
	public void TryPrimeSender(Action callback = null)
	{
		if (Sender == null && SenderId != null)
		{
			SocialManager.Instance.GetGameDataForFriends(new List<string>
			{
				SenderId
			}, delegate
			{
				if (Sender == null)
				{
					CouldNotFindSender = true;
				}
				if (callback != null)
				{
					callback();
				}
			}, callback, true);
		}
	}

	/// <summary>
	/// Negative priorities sort after all non-negative ones and tie with each other; the rest sort
	/// ascending. For example, priority 1 against the default -1 returns -1, so the 1 comes first.
	/// </summary>
	public int CompareTo(BaseInboxMessage other)
	{
		int priority = Priority;
		int priority2 = other.Priority;
		if (priority < 0)
		{
			if (priority2 < 0)
			{
				return 0;
			}
			return 1;
		}
		if (priority2 < 0)
		{
			return -1;
		}
		return priority - priority2;
	}
}
