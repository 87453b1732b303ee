/// <summary>
/// Inbox teaser for a theme pack that unlocks at the player's next level. It stays active until the
/// player dismisses it or the pack is no longer teased.
/// </summary>
public class IAPInboxMessage : BaseInboxMessage
{
	private ProtoInAppPurchase _item;
	private bool _dismissed;

	public IAPInboxMessage(ProtoInAppPurchase item)
	{
		_item = item;
	}

	public ProtoInAppPurchase Item
	{
		get { return _item; }
	}

	public void Dismiss()
	{
		_dismissed = true;
		if (IAPDynamicThemePacks.Instance != null)
		{
			IAPDynamicThemePacks.Instance.DismissTeaser(_item);
		}
	}

	public override Friend Sender
	{
		get { return null; }
	}

	public override string SenderId
	{
		get { return null; }
	}

	public override bool IsActive
	{
		get
		{
			return _item != null && !_dismissed && IAPDynamicThemePacks.Instance != null &&
				IAPDynamicThemePacks.Instance.GetTeasers().Contains(_item);
		}
	}

	public override string MessageId
	{
		get { return (_item == null) ? "iap_unknown" : ("iap_" + _item.id); }
	}

	public override string GenericIdentifier
	{
		get { return "iap_teaser"; }
	}
}
