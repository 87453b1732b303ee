using System.Collections.Generic;

/// <summary>
/// One inbox entry standing for several messages of the same kind, kept by their own keys.
/// </summary>
public abstract class BundledInboxMessage : BaseInboxMessage
{
	private readonly string _genericKey;
	protected readonly Dictionary<string, BaseInboxMessage> _messages = new Dictionary<string, BaseInboxMessage>();

	protected BundledInboxMessage(string genericKey)
	{
		_genericKey = genericKey;
	}

	public bool ContainsKey(string messageKey)
	{
		return _messages.ContainsKey(messageKey);
	}

	/// <summary>
	/// Adds a message not yet in the bundle; true when it was added, which makes the bundle unread.
	/// </summary>
	public bool AddMessage(BaseInboxMessage message)
	{
		if (message == null || _messages.ContainsKey(message.MessageId))
		{
			return false;
		}
		_messages.Add(message.MessageId, message);
		NotifyUnread();
		return true;
	}

	public override Friend Sender
	{
		get
		{
			foreach (BaseInboxMessage message in _messages.Values)
			{
				return message.Sender;
			}
			return null;
		}
	}

	public override string SenderId
	{
		get
		{
			foreach (BaseInboxMessage message in _messages.Values)
			{
				return message.SenderId;
			}
			return null;
		}
	}

	public override bool IsActive
	{
		get
		{
			foreach (BaseInboxMessage message in _messages.Values)
			{
				if (message.IsActive)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override string MessageId
	{
		get { return _genericKey; }
	}

	public override string GenericIdentifier
	{
		get { return _genericKey; }
	}
}
