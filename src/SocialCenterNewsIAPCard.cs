/*
 * Inbox card for an in-app purchase offer. Initialize takes the package from the message and
 * resolves its icon once. The text properties switch on CanBuy between purchase copy and a
 * level-unlock teaser. The button either closes the enclosing dialog and opens the buy page, or,
 * when requirements are not met, dismisses the message and asks the cache to rebuild the inbox.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SocialCenterNewsIAPCard : SocialCenterBaseCard
{
	private IAPInboxMessage _message;
	private ProtoInAppPurchase _iap;
	private string _icon;

	public SocialCenterNewsIAPCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// A model that is not an IAPInboxMessage leaves _message, _iap and _icon null.
		this._message = (models[0] as IAPInboxMessage);
		if (this._message == null)
		{
			return;
		}
		this._iap = this._message.Item;
		this._icon = IAPManager.GetPackageIcon(this._iap, -1, false, false);
	}

	public void OnButtonClick()
	{
		if (this.CanBuy)
		{
			SVDialog sVDialog = NGUITools.FindInParents<SVDialog>(base.gameObject);
			if (sVDialog != null)
			{
				SVUIManager.Instance.CloseDialog(sVDialog.gameObject, false);
			}
			BuyPageDialog buyPageDialog = SVUIManager.Instance.OpenCustomDialog<BuyPageDialog>();
			if (buyPageDialog != null)
			{
				BuyPageDialog component = buyPageDialog.GetComponent<BuyPageDialog>();
				if (component != null)
				{
					component.Initialize(null, new object[0]);
				}
			}
		}
		else
		{
			this._message.Dismiss();
			SocialCenterCacheManager.Instance.CheckUpdateInboxList();
		}
	}

	public bool CanBuy
	{
		get
		{
			return IAPManager.Instance.MeetsRequirements(this._iap, 0);
		}
	}

	public string TitleText
	{
		get
		{
			if (this._iap != null)
			{
				// A theme pack with a dynamic group uses that group's name entry, so group "g"
				// reads "g_name". Without that entry it falls back to the item's own name.
				if (this._iap.cardType == IAPCardType.ThemePack && !string.IsNullOrEmpty(this._iap.dynamicGroup))
				{
					string propName = this._iap.dynamicGroup + "_name";
					if (ZLoc.Exists("Item", propName))
					{
						return ZLocManager.GetItemName(propName);
					}
				}
				return this._iap.GetItemName();
			}
			return string.Empty;
		}
	}

	public string BodyText
	{
		get
		{
			if (this._iap != null)
			{
				if (this.CanBuy)
				{
					if (this._iap.cardType == IAPCardType.ThemePack && !string.IsNullOrEmpty(this._iap.dynamicGroup))
					{
						string propName = this._iap.dynamicGroup + "_description";
						if (ZLoc.Exists("Item", propName))
						{
							return ZLoc.T("Item", propName, null);
						}
					}
					return this._iap.GetItemDescription(null);
				}
				// The teaser fills its level parameter with the package's unlock level.
				return ZLoc.T2("Dialogs", "SocialCenter_IapNews_Teaser", new object[]
				{
					"level",
					this._iap.levelUnlock
				});
			}
			return string.Empty;
		}
	}

	public string ButtonText
	{
		get
		{
			return ZLoc.T("Dialogs", (!this.CanBuy) ? "SocialCenter_IapNews_Continue" : "SocialCenter_IapNews_Purchase", null);
		}
	}

	public string IconLocation
	{
		get
		{
			return this._icon;
		}
	}
}
