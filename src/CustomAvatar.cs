/*
 * Wraps one ProtoAvatar with mutable selection state. The constructor resolves the currency item,
 * icon and visibility from the proto, and SetState updates State and notifies StateChanged
 * subscribers such as the avatar card view model.
 */
using System;

public class CustomAvatar
{
	public enum AVATARSTATE
	{
		LOCKED,
		UNLOCKED,
		SELECTED
	}

	private ProtoAvatar avatar;

	private string _icon;

	public string id => avatar.id;

	public int Amount => avatar.amount;

	public string Icon => _icon;

	public bool IsVisible
	{
		get;
		private set;
	}

	public AVATARSTATE State
	{
		get;
		private set;
	}

	public ProtoInventoryItem CurrencyItem
	{
		get;
		private set;
	}

	public event Action StateChanged;

	/// <summary>
	/// New avatars start LOCKED unless a state is passed; avatars with no currency keep a null
	/// CurrencyItem.
	/// </summary>
	public CustomAvatar(ProtoAvatar a, AVATARSTATE s = AVATARSTATE.LOCKED)
	{
		avatar = a;
		if (!SVExtensions.IsNullOrEmpty(a.currency))
		{
			CurrencyItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(a.currency);
		}
		_icon = a.icon;
		// If the unlock expression cannot be evaluated, the avatar is treated as not visible.
		IsVisible = ProtoExpressionExtensions.EvaluateOrDefault(a.unlockExpression, defaultValue: false);
		State = s;
	}

	public void RaiseStateChanged()
	{
		if (this.StateChanged != null)
		{
			this.StateChanged();
		}
	}

	public void SetState(AVATARSTATE s)
	{
		State = s;
		RaiseStateChanged();
	}

	public void SetDefaultIcon()
	{
		Friend playerAsFriend = SocialManager.Instance.PlayerAsFriend;
		if (playerAsFriend != null)
		{
			_icon = playerAsFriend.GetMappedDefaultPictureIcon();
		}
	}
}
