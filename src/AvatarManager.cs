/*
 * Owns the profile-avatar catalog and the player's choices: which avatars exist, which were bought
 * and which is selected. RestoreFromBlobData loads owned and selected ids, and SetupAvatars, run
 * when added entities finish loading, builds a CustomAvatar per proto with a state derived from
 * those ids, so states match saved data only if the restore came first. SetAvatar and
 * PurchaseAvatar change states, spend currency and request a blob save; GetBlobDataToSave writes
 * the owned list and current id back. The feature is active only for experiment variant 1 from
 * level 5 on.
 */
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	public const string DEFAULT_AVATAR_ID = "Avatar_default";

	public const string CUSTOM_AVATAR_BACKGROUND_SPRITE = "avatar_bg_01";

	private static AvatarManager _instance;

	private List<string> _unlockedAvatars;

	/// <summary>
	/// Maps avatar id to CustomAvatar, stored as object and cast back in GetAvatarById; null until
	/// SetupAvatars runs.
	/// </summary>
	private Dictionary<string, object> _availableAvatars;

	/// <summary>
	/// Selected avatar id; when null or empty, SetupAvatars selects the default avatar.
	/// </summary>
	private string _currentAvatar;

	private const int UNLOCK_LEVEL = 5;

	private const string AVATAR_ONOFF_EXPERIMENT_NAME = "tt_avatarpic_onoff";

	private const int AVATAR_ONOFF_EXPERIMENT_ON_VARIANT = 1;

	private const string AVATAR_PURCHASE_TOASTER_ID = "Avatar_Toaster";

	private string _hardCurrencyId;

	private string _softCurrencyId;

	public static AvatarManager Instance => _instance;

	public bool IsExperimentOn
	{
		get
		{
			int experimentVariantAsInt = EosManager.Instance.GetExperimentVariantAsInt("tt_avatarpic_onoff");
			// Only variant 1 turns the feature on; any other variant leaves it off.
			return experimentVariantAsInt == 1;
		}
	}

	/// <summary>
	/// For example, level 4 fails and level 5 passes.
	/// </summary>
	public bool IsAboveMinLevel => SVLevelManager.Instance.Level >= UNLOCK_LEVEL;

	public bool IsFeatureActive => IsExperimentOn && IsAboveMinLevel;

	public string CurrentAvatar => _currentAvatar;

	public bool IsUsingCustomAvatar => !SVExtensions.IsNullOrEmpty(_currentAvatar) && _currentAvatar != "Avatar_default";

	public List<string> GetAvailableAvatarIds
	{
		get
		{
			List<string> list = new List<string>();
			foreach (string key in _availableAvatars.Keys)
			{
				list.Add(key);
			}
			return list;
		}
	}

	public List<string> GetUnlockedAvatarIds => _unlockedAvatars;

	public Friend SelfAsFriend => SocialManager.Instance.PlayerAsFriend;

	public void Awake()
	{
		// The first plain AvatarManager becomes Instance; later ones still register for blob
		// callbacks and setup but are not reachable through Instance.
		if (base.GetType() == typeof(AvatarManager) && _instance == null)
		{
			_instance = this;
		}
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEntityChunkManager.LoadAddedEntitiesComplete += SetupAvatars;
	}

	public void Start()
	{
		// The hard currency id decides which shortfall notification PurchaseAvatar raises.
		_hardCurrencyId = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		_softCurrencyId = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
	}

	public void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SetupAvatars;
	}

	public void SetupAvatars()
	{
		Dictionary<string, ProtoAvatar> dataByType = SVProtoDatabase.GetDataByType<ProtoAvatar>(true);
		if (dataByType == null)
		{
			return;
		}
		// Rebuilding replaces earlier CustomAvatar objects, so subscribers to the old objects no
		// longer get state changes.
		_availableAvatars = new Dictionary<string, object>();
		foreach (ProtoAvatar value in dataByType.Values)
		{
			if (value == null)
			{
				continue;
			}
			CustomAvatar customAvatar = new CustomAvatar(value);
			// Precedence: the saved current id becomes SELECTED, else a bought id or a free avatar
			// with no currency becomes UNLOCKED, else the constructor's LOCKED stays.
			if (!SVExtensions.IsNullOrEmpty(_currentAvatar) && _currentAvatar == value.id)
			{
				customAvatar.SetState(CustomAvatar.AVATARSTATE.SELECTED);
			}
			else if ((_unlockedAvatars != null && _unlockedAvatars.Contains(value.id)) || SVExtensions.IsNullOrEmpty(value.currency))
			{
				customAvatar.SetState(CustomAvatar.AVATARSTATE.UNLOCKED);
			}
			// A repeated proto id would throw from Dictionary.Add.
			_availableAvatars.Add(customAvatar.id, customAvatar);
			if (!(customAvatar.id == "Avatar_default"))
			{
				continue;
			}
			// For example, a fresh player with no saved curAvatar ends with the default avatar
			// selected and its icon taken from the player's mapped default picture.
			customAvatar.SetDefaultIcon();
			if (!SVExtensions.IsNullOrEmpty(_currentAvatar))
			{
				continue;
			}
			_currentAvatar = value.id;
			customAvatar.SetState(CustomAvatar.AVATARSTATE.SELECTED);
		}
	}

	public bool IsAvatarIdValid(string id)
	{
		if (!SVExtensions.IsNullOrEmpty(id) && _availableAvatars != null && _availableAvatars.ContainsKey(id))
		{
			return true;
		}
		return false;
	}

	public int GetNumAvatarsOwned()
	{
		if (_unlockedAvatars != null)
		{
			return _unlockedAvatars.Count;
		}
		return 0;
	}

	public CustomAvatar GetAvatarById(string id)
	{
		object avatar;
		if (!SVExtensions.IsNullOrEmpty(id) && _availableAvatars != null && _availableAvatars.TryGetValue(id, out avatar))
		{
			return avatar as CustomAvatar;
		}
		return null;
	}

	public void SetAvatar(CustomAvatar avatar)
	{
		// The previous selection is demoted to UNLOCKED first so the old card no longer shows
		// SELECTED.
		CustomAvatar avatarById = GetAvatarById(_currentAvatar);
		if (avatarById != null)
		{
			avatarById.SetState(CustomAvatar.AVATARSTATE.UNLOCKED);
		}
		_currentAvatar = avatar.id;
		avatar.SetState(CustomAvatar.AVATARSTATE.SELECTED);
		SVGameManager.RequestSaveUserBlob();
		StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "profile_edit", "change", avatar.id, 1);
	}

	public void ShowPurchaseToaster(string id)
	{
		string text = ZLoc.T2("Dialogs", id);
		// A null result from either localization lookup skips the toaster.
		if (text != null)
		{
			string toasterText = ZLoc.T2("Dialogs", "Avatar_Toaster", new object[]
			{
				"avatarName", text
			});
			if (toasterText != null)
			{
				ToasterHelper.ShowInfoToaster(toasterText);
			}
		}
	}

	public void PurchaseAvatar(CustomAvatar avatar)
	{
		SVPlayer instance = SVPlayer.Instance;
		SVInventory inventory = (!(instance != null)) ? null : instance.GetInventory("currency");
		// Without a player or a currency inventory the purchase does nothing.
		if (null == inventory)
		{
			return;
		}
		// For example, a price of 50 with 30 owned raises the hard- or soft-currency shortfall
		// with the full 50, not the 20 missing, and stops.
		if (InventoryHelper.Currency.GetCount(avatar.CurrencyItem.id) < avatar.Amount)
		{
			if (avatar.CurrencyItem.id == _hardCurrencyId)
			{
				int amount = avatar.Amount;
				SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, amount);
			}
			else
			{
				int amount2 = avatar.Amount;
				SVEngineNotifications.RaiseNeedMoreSoftCurrency(string.Empty, string.Empty, amount2);
			}
			return;
		}
		// Deduction, tracking, unlocking and selection all happen only inside the confirmation
		// callback.
		InventoryHelper.ConfirmCurrencyDeduction(avatar.CurrencyItem.id, avatar.Amount, inventory, "Avatar_" + avatar.id, delegate
		{
			KeyValuePair<string, int>[] item = new KeyValuePair<string, int>[1]
			{
				new KeyValuePair<string, int>(avatar.CurrencyItem.id, avatar.Amount)
			};
			InventoryHelper.DeductRequirements(item, inventory, "Avatar_" + avatar.id);
			StatManager.Instance.TrackEconomy(avatar.Amount, avatar.CurrencyItem.id, "outflow", "customization", "profile_pic", avatar.id);
			ShowPurchaseToaster(avatar.id);
			// The owned list is created on first purchase and holds each id once.
			if (_unlockedAvatars == null)
			{
				_unlockedAvatars = new List<string>();
			}
			if (!_unlockedAvatars.Contains(avatar.id))
			{
				_unlockedAvatars.Add(avatar.id);
			}
			SetAvatar(avatar);
		});
	}

	/// <summary>
	/// Writes non-empty owned ids under avatars and the current id under curAvatar; each key is
	/// left out when there is nothing to store.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		if (_unlockedAvatars != null)
		{
			BlobSaveList blobSaveList = new BlobSaveList();
			foreach (string unlockedAvatar in _unlockedAvatars)
			{
				if (!SVExtensions.IsNullOrEmpty(unlockedAvatar))
				{
					blobSaveList.Add(unlockedAvatar);
				}
			}
			blobSaveDictionary.Add("avatars", blobSaveList);
		}
		if (!SVExtensions.IsNullOrEmpty(_currentAvatar))
		{
			blobSaveDictionary.Add("curAvatar", _currentAvatar);
		}
		return blobSaveDictionary;
	}

	public void RestoreFromBlobData(Dictionary<string, object> bsd)
	{
		// A missing current id becomes empty; if avatars is absent, the existing owned list is
		// kept unchanged.
		_currentAvatar = bsd.GetOrDefault("curAvatar", string.Empty);
		List<string> list = bsd.GetList<string>("avatars");
		if (list == null)
		{
			return;
		}
		_unlockedAvatars = new List<string>();
		foreach (string item in list)
		{
			if (!SVExtensions.IsNullOrEmpty(item))
			{
				_unlockedAvatars.Add(item);
			}
		}
	}
}
