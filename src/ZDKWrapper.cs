using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using LitJson;

public class ZDKWrapper : MonoBehaviour, IUserBlobCallbacks2
{
	public static event PurchaseIAPProductCallbackHandler OnPurchaseIAPProductCallback;

	public static void RaisePurchaseIAPProductCallback(bool success, string skuId, Dictionary<string, object> data)
	{
		if (OnPurchaseIAPProductCallback != null)
		{
			OnPurchaseIAPProductCallback(success, skuId, data);
		}
	}

	private static ZDKWrapper _instance;
	private Dictionary<string, object> purchasedItems = new Dictionary<string, object>();
	
	public static ZDKWrapper Instance
	{
		get
		{
			// No lazy creation: this stays null until some ZDKWrapper's Awake runs.
			if (_instance == null)
			{
			}
			return _instance;
		}
	}

	public void Awake()
	{
		// The first instance wins; later instances still register for the blob and the events.
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
		}

		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		//register for meco
		SVEngineNotifications.NeedMorePremiumCurrency += OnNeedMorePremiumCurrency;
		SVEngineNotifications.NeedMoreSoftCurrency += OnNeedMoreSoftCurrency;
	}

	private void OnDestroy()
	{
		//unregister for meco
		SVEngineNotifications.NeedMorePremiumCurrency -= OnNeedMorePremiumCurrency;
		SVEngineNotifications.NeedMoreSoftCurrency -= OnNeedMoreSoftCurrency;
	}
	
	/// Display need more currency dialog
	public void OnNeedMoreSoftCurrency(string statsClass, string statsFamily, int hardCurrencyCost, Action cancelCallback)
	{
		IAPManager.OpenBuyPage(IAPPageCurrencyType.SoftCurrency);
	}

	/// Display need more currency dialog
	public void OnNeedMorePremiumCurrency(string statsClass, string statsFamily, int hardCurrencyCost, Action cancelCallback)
	{
		// Connectivity Check
		if (!SocialManager.FastConnectivityCheck())
		{
			// Highly unlikely we ever get here, as we don't have IAP system ready for offline.
			if (cancelCallback != null)
			{
				cancelCallback();
			}
			SVGenericDialog.OpenLocalized("OOOOfflineTitle", "OOOOfflineBody", "OK");
		}
		else if (Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser == null)
		{
			if (cancelCallback != null)
			{
				cancelCallback();
			}
			ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "MECO_None_Item"));
		}
		else
		{
			PlayerPurchaseCategory purchaseCategory = PlayerPurchaseTracker.Instance.getPlayerPayCategory();
			MotdCardType? cardTypeToCheck = null;

			//if we don't want the motd dialog, then return null
			switch (purchaseCategory)
			{
				case PlayerPurchaseCategory.ACTIVE_PAYER:
				case PlayerPurchaseCategory.MONTHLY_ACTIVE_PAYER:
					cardTypeToCheck = null;
					break;
				case PlayerPurchaseCategory.LAPSED_MONTHLY_ACTIVE_PAYER:
					cardTypeToCheck = MotdCardType.LapserPack;
					break;
				case PlayerPurchaseCategory.NON_ACTIVE_PAYER:
					if (SVPlugin.GetManufacturer() == WellezoConstants.Amazon)
					{
						cardTypeToCheck = MotdCardType.StarterPackKindle;
					}
					else
					{
						cardTypeToCheck = MotdCardType.StarterPackAndroid;
					}
					break;
			}

			MotdMainDialog motdDialog = null;
			// The nullable card type is never StarterPack in the cases above, so this branch
			// always runs and shows only a flash sale if one is active.
			if (cardTypeToCheck != MotdCardType.StarterPack)
			{
				// if there is any flash sale then show it
				foreach (ProtoMotd motd in MotdManager.Instance.ActiveCards)
				{
					if (motd.cardType == MotdCardType.FlashSale)
					{
						motdDialog = MotdMainDialog.OpenCustomMotd(motd);
						break;
					}
				}
			}
			else if(motdDialog != null)
			{
				ProtoMotd motd = MotdMainDialog.GetProtoMotdToShow(cardTypeToCheck.Value, true, true, false);
				if(motd != null && hardCurrencyCost > 0)
				{
					ProtoInAppPurchase purchasePack = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(motd.cardDataProtoId);
					if(purchasePack != null)
					{
						int hardCurrencyValue = IAPManager.GetHardCurrency(purchasePack);
						// A pack giving less hard currency than the cost is dropped so the player
						// is not offered a pack that falls short.
						if(hardCurrencyValue < hardCurrencyCost)
						{
							motd = null; 
						}
					}
				}
				if(motd != null)
				{
					motdDialog = MotdMainDialog.OpenCustomMotd(motd);
				}
			}

			// If the Motd dialog was displayed, override the close logic
			if (motdDialog != null)
			{
				// Kill these assets pages when the Motd dialog is closed
				if (cancelCallback != null)
				{
					motdDialog.CloseDelegate += () => cancelCallback();
				}
			}
			else
			{
				// With no offer shown, the out-of-currency dialog gets the cancel callback.
				OutOfCurrencyDialog.Open(statsClass, statsFamily, hardCurrencyCost, cancelCallback);
			}
		}
	}

	public int GetNumPurchased(string itemId)
	{
		// An item never bought returns 0.
		return purchasedItems.GetOrDefault(itemId, 0);
	}
	
	void MecoStartupCallback(string data)
	{
	}

	/// Result of async call to get data to be saved
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary(purchasedItems.GetEnumerator());
	}
	
	/// Callback to restore data from user blob
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// Takes the restored dictionary as is, with no copy.
		purchasedItems = dict;
	}

	public delegate void PurchaseIAPProductCallbackHandler(bool success, string skuId, Dictionary <string, object> data);
}
