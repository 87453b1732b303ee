/*
 * Shows the player's avatar in a message-of-the-day panel and routes its buttons to other dialogs.
 * Start caches the player as a Friend, which ActualName, Level and the picture refresh read. Edit
 * opens the avatar picker and subscribes UpdateProfilePicture to dialog-close notifications, so
 * the cached friend and picture background refresh once the picker closes; OnDestroy removes that
 * subscription. Each button closes the hosting SVDialog or, when none is attached, the
 * MotdMainDialog.
 */
using Legacy.Wellezo.Zdk.ZLocalization;

public class AvatarMOTDViewModel : ViewModelBase, IMotdData
{
	private Friend _friend;

	public ProtoMotd _MotdData;

	public MotdMainDialog MotdMainDialog
	{
		get;
		set;
	}

	public ProtoMotd MotdData
	{
		get
		{
			return _MotdData;
		}
		set
		{
			_MotdData = value;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}

	public void Start()
	{
		// The friend is cached before Initialize runs.
		_friend = SocialManager.Instance.PlayerAsFriend;
		Initialize(null, null);
	}

	public void OnCTAClick()
	{
		// The social center opens first and is passed as the profile dialog's parent.
		SocialCenterDialog socialCenterDialog = SVUIManager.Instance.OpenCustomDialog<SocialCenterDialog>();
		if (socialCenterDialog != null)
		{
			socialCenterDialog.Initialize(this, null);
		}
		RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (richProfileDialog != null)
		{
			richProfileDialog.Initialize(socialCenterDialog, SocialManager.Instance.PlayerAsFriend);
		}
		SVDialog component = GetComponent<SVDialog>();
		if (!(null == component))
		{
			SVUIManager.Instance.CloseDialog(base.gameObject);
		}
		else if (null != MotdMainDialog)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
		}
	}

	public void OnEditClick()
	{
		if (SocialManager.FastConnectivityCheck())
		{
			AvatarCustomizationViewModel avatarCustomizationViewModel = SVUIManager.Instance.OpenCustomDialog<AvatarCustomizationViewModel>();
			if (avatarCustomizationViewModel != null)
			{
				// Removing before adding keeps a single subscription even when Edit is tapped
				// repeatedly.
				SVEngineNotifications.UICloseDialog -= UpdateProfilePicture;
				SVEngineNotifications.UICloseDialog += UpdateProfilePicture;
				avatarCustomizationViewModel.Initialize(null);
			}
			SVDialog component = GetComponent<SVDialog>();
			if (!(null == component))
			{
				SVUIManager.Instance.CloseDialog(base.gameObject);
			}
			else if (null != MotdMainDialog)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
			}
		}
		else
		{
			// Without connectivity nothing opens or closes; only a toaster is shown.
			ToasterHelper.WaitAndShowMDSToaster(0.25f, 5f);
		}
	}

	public void OnCloseClick()
	{
		SVDialog component = GetComponent<SVDialog>();
		if (!(null == component))
		{
			SVUIManager.Instance.CloseDialog(base.gameObject);
		}
		else if (null != MotdMainDialog)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
		}
	}

	private void UpdateProfilePicture(string dialogId)
	{
		// Every dialog close reaches this handler, so it acts only for the avatar picker's id.
		if (!(dialogId == "AvatarCustomization"))
		{
			return;
		}
		// Only when the cached friend is the local player is it fetched again, so a newly chosen
		// avatar shows up.
		if (_friend.PlayerID == SVGameManager.PlayerIDString)
		{
			_friend = SocialManager.Instance.PlayerAsFriend;
			NotifyPropertyChanged("Friend");
		}
		MaskedProfilePicture componentInChildren = GetComponentInChildren<MaskedProfilePicture>();
		if (null != componentInChildren)
		{
			// Custom avatars get the avatar background; others get a plain square background with
			// a shadow.
			if (_friend.IsUsingCustomAvatar())
			{
				componentInChildren.SetBackgroundSprite("avatar_bg_01");
				return;
			}
			componentInChildren.SetBackgroundSprite("square_4x4");
			componentInChildren.SetShadow(value: true);
		}
	}

	public Friend Friend => _friend;

	public string ActualName
	{
		get
		{
			string name = _friend.AnonymousName;
			// Falls back to the localized Me label when the friend has no anonymous name.
			if (string.IsNullOrEmpty(name))
			{
				name = ZLoc.T("Dialogs", "Me");
			}
			return name;
		}
	}

	public int Level
	{
		get
		{
			if (_friend != null)
			{
				return _friend.Level;
			}
			// Before Start caches a friend, the level reads as 1.
			return 1;
		}
	}

	protected override void OnDestroy()
	{
		SVEngineNotifications.UICloseDialog -= UpdateProfilePicture;
		base.OnDestroy();
	}
}
