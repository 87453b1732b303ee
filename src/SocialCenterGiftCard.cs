/*
 * Binds one gift inbox message to a card. Initialize caches the model as a message, a gift and an
 * expirable item, then caches its sender and its reward. The read-only properties return empty,
 * zero, -1 or false defaults for whatever piece is missing. When the sender is not loaded yet, a
 * priming callback fills it in later and refreshes the bindings. AcceptGift hides the button,
 * accepts the gift, plays the reward animation without granting it, and asks the parent inbox
 * content to remove the card.
 */
using UnityEngine;

public class SocialCenterGiftCard : SocialCenterBaseCard
{
	[System.NonSerialized]
	public SocialCenterInboxContent dialog;
	public UIButton AcceptButton;
	private BaseInboxMessage _message;
	private IAcceptableGiftInboxMessage _giftMessage;
	private IExpirableInboxMessage _expirableMessage;
	private Friend _friend;
	private ItemReward _reward;

	public SocialCenterGiftCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Rejects an empty array, or a non-null model that is not an acceptable gift. A null first
		// model passes, leaving every cached field null so the properties return their defaults.
		if (models.Length < 1 || !(models[0] is IAcceptableGiftInboxMessage) && models[0] != null)
		{
			return;
		}
		base.Initialize(parent, models);
		this.dialog = parent as SocialCenterInboxContent;
		// The three casts are independent: a model may implement any subset of them, and each
		// property checks only the field it reads.
		this._message = models[0] as BaseInboxMessage;
		this._giftMessage = models[0] as IAcceptableGiftInboxMessage;
		this._expirableMessage = models[0] as IExpirableInboxMessage;
		if (this._message != null)
		{
			this._friend = this._message.Sender;
			if (this._friend == null)
			{
				// The callback rereads Sender instead of taking an argument. It re-notifies so
				// that Name and Level update once the sender arrives.
				this._message.TryPrimeSender(delegate
				{
					this._friend = this._message.Sender;
					NotifyAllPropertiesChanged();
				});
			}
		}
		if (this._giftMessage != null)
		{
			this._reward = this._giftMessage.Reward;
		}
		NotifyAllPropertiesChanged();
	}

	public void OpenRichProfile()
	{
		if (this._friend == null)
		{
			return;
		}
		RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (richProfileDialog != null)
		{
			richProfileDialog.Initialize(null, new object[]
			{
				this._friend,
				null
			});
		}
	}

	public void AcceptGift()
	{
		// Acts only while the message is active; IsAccepting exposes the inverse of the same flag.
		if (this._giftMessage != null && this._message != null && this._message.IsActive)
		{
			if (this.AcceptButton != null)
			{
				this.AcceptButton.gameObject.SetActive(false);
			}
			this._giftMessage.AcceptGift(null);
			this._giftMessage.Reward.DooberWithoutGrant(base.transform.position, 0, false, 0f, 0f);
            // dialog comes from the parent in Initialize, so this assumes the card was created by
            // SocialCenterInboxContent, which destroys the card after a delay.
            this.dialog.RemoveInboxItem(gameObject, this._message);
		}
	}

	public Friend Friend
	{
		get
		{
			return this._friend;
		}
	}

	public string Name
	{
		get
		{
			if (this._friend == null)
			{
				return string.Empty;
			}
			return this._friend.FarmName;
		}
	}

	public int Level
	{
		get
		{
			if (this._friend == null)
			{
				// -1 stands for a sender that is not known yet.
				return -1;
			}
			return this._friend.Level;
		}
	}

	public string Reason
	{
		get
		{
			return (this._giftMessage == null) ? string.Empty : this._giftMessage.Reason;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int secondsUntilExpiry
	{
		get
		{
			return (this._expirableMessage == null) ? 0 : this._expirableMessage.SecondsUntilExpiry;
		}
	}

	public int GiftAmount
	{
		get
		{
			return (this._reward == null) ? 0 : this._reward.Quantity;
		}
	}

	public string GiftIcon
	{
		get
		{
			return (this._reward == null) ? string.Empty : this._reward.ProtoItem.icon;
		}
	}

	public bool IsAccepting
	{
		get
		{
			return (this._message == null) ? false : !this._message.IsActive;
		}
	}

	public bool ShouldShowExpiry
	{
		get
		{
			return (this._expirableMessage == null) ? false : this._expirableMessage.DoesExpire;
		}
	}
}
