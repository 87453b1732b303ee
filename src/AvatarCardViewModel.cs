/// <summary>
/// Presents one avatar card. Initialize looks up the CustomAvatar whose id arrives as the first
/// model, and the bound properties read its icon, price, currency and state. A tap selects or buys
/// it through AvatarManager. The avatar's StateChanged event is relayed as GetState and
/// NeedButtonConfirm change notifications until OnDestroy unsubscribes.
/// </summary>
public class AvatarCardViewModel : ViewModelBase
{
	public CustomAvatar avatar;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models != null && models.Length > 0)
		{
			avatar = AvatarManager.Instance.GetAvatarById(models[0] as string);
			avatar.StateChanged += OnStateChange;
		}
		base.Initialize(parent, models);
	}

	/// <summary>
	/// The default avatar shows an icon mapped from the player's id instead of its stored icon.
	/// </summary>
	public string GetSprite => (!(avatar.id == "Avatar_default")) ? avatar.Icon : GetDefaultSpriteIcon;

	public string GetCurrency => (avatar.CurrencyItem == null) ? string.Empty : avatar.CurrencyItem.id;

	public string GetCurrencySprite => (avatar.CurrencyItem == null) ? string.Empty : avatar.CurrencyItem.icon;

	public int GetPrice => avatar.Amount;

	public bool IsCurrent => avatar.State == CustomAvatar.AVATARSTATE.SELECTED;

	public bool IsUnlocked => avatar.State == CustomAvatar.AVATARSTATE.UNLOCKED;

	public CustomAvatar.AVATARSTATE GetState => avatar.State;

	public bool IsDefault => avatar.id == "Avatar_default";

	public Friend SelfAsFriend => AvatarManager.Instance.SelfAsFriend;

	public string GetBackgroundSprite => SelfAsFriend?.IsUsingCustomAvatar() == true ? "avatar_bg_01" : null;

	public string GetDefaultSpriteIcon
	{
		get
		{
			Friend self = SelfAsFriend;
			if (self != null)
			{
				return Friend.GetMappedDefaultPictureIcon(self.PlayerID);
			}
			return null;
		}
	}

	public bool IsFBConnectedAndDefault => SocialManager.IsFacebookAuthenticated && IsDefault;

	public bool NeedButtonConfirm
	{
		get
		{
			if (avatar.State == CustomAvatar.AVATARSTATE.LOCKED)
			{
				// A confirm step is asked for only on locked avatars priced in the hard-cost
				// currency; unlocked, selected or otherwise-priced cards return false.
				return GetCurrency == GameProtoDatabase.GetHardCostCurrencyName();
			}
			return false;
		}
	}

	public void OnButtonTap()
	{
		// Any non-locked state, even an already selected one, goes through selection again; only
		// locked avatars go to purchase.
		if (avatar.State != CustomAvatar.AVATARSTATE.LOCKED)
		{
			AvatarManager.Instance.SetAvatar(avatar);
		}
		else
		{
			AvatarManager.Instance.PurchaseAvatar(avatar);
		}
	}

	public void OnStateChange()
	{
		NotifyPropertyChanged("GetState");
		NotifyPropertyChanged("NeedButtonConfirm");
	}

	protected override void OnDestroy()
	{
		avatar.StateChanged -= OnStateChange;
	}
}
