/*
 * Drives in-app purchases for the game. PurchaseItem stores the pending bonus and FGWP string in
 * PlayerPrefs, opens a waiting dialog and sends a purchase request tagged with the proto id.
 * Initialize hooks the purchaser's events. The handlers close or reuse the shared dialog, clear
 * the stored prefs, re-enable purchasing and raise OnPurchaseIAPProductCallback. A completed
 * transaction is checked against an in-memory digest and an optional persistent history. Its
 * currencies and items are then granted, a thank-you dialog is opened, user data is saved and the
 * transaction is finished. One lazily created instance holds the shared dialog and purchase flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Legacy.Wellezo.Zdk;
using UnityEngine;
using Wellezo.Core.CustomCoroutines;
using Wellezo.Metrics.UserAcquisition;
using Wellezo.Payments.IAP;
using Wellezo.Payments.IAP.Impl;

namespace Legacy.Wellezo.Zdk
{
public class GameMECOManager
{
	/// <summary>
	/// Created on first access of Singleton; the private constructor stops any other code from
	/// making a second instance.
	/// </summary>
	private static GameMECOManager instance = null;
	/// <summary>
	/// Static and read through Purchasing; the failure, pending-approval and completed handlers
	/// reset it to false.
	/// </summary>
	private static bool purchasing = false;
	/// <summary>
	/// One dialog shared by PurchaseItem, ShowDialog and the handlers, which either close it or
	/// swap its text in place.
	/// </summary>
	private SVGenericMultifunctionDialog multifunctiondialog;
	private global::Wellezo.Core.ZLogger.Logger logger = new global::Wellezo.Core.ZLogger.Logger(typeof(GameMECOManager));
	/// <summary>
	/// Transaction ids already granted during this run, checked before granting so a repeated
	/// completion event does not grant twice; it lives only in memory.
	/// </summary>
	private static Dictionary<string, string> _purchaseDigest = new Dictionary<string, string>();
	/// <summary>
	/// PlayerPrefs keys written by PurchaseItem and read or deleted by the handlers, so the bonus
	/// and FGWP values survive the round trip to the store.
	/// </summary>
	private const string kBonusAmountPref = "MECO_BONUS_AMOUNT";
	private const string kFgwpPref = "FGWP";
	/// <summary>
	/// Metadata key holding the proto id, so a completion can find its ProtoInAppPurchase without
	/// searching by item code.
	/// </summary>
	private const string kProtoIdMetaKey = "MECO_PROTOID";
	/// <summary>
	/// Cleared only by the warning handler; the failure, pending-approval and completed handlers
	/// set it back to true.
	/// </summary>
	private bool isPurchaseAllowed = true;

	public delegate void PurchaseIAPProductCallbackHandler(string result, string skuId, Transaction purchaseData, string moreInfo);

	public static event PurchaseIAPProductCallbackHandler OnPurchaseIAPProductCallback;

	public static event Action<string, ProtoInAppPurchase> PurchaseSuccessful;

	private GameMECOManager()
	{
	}

	/// <summary>
	/// Calls are removed at compile time unless DIAG is defined, and the body is empty either way.
	/// </summary>
	[Conditional("DIAG")]
	private static void Diag(string formatStr, params object[] args)
	{
	}

	/// <summary>
	/// The null check makes raising harmless when nobody has subscribed; this class raises it with
	/// "warning", "failure", "cancel" and "success".
	/// </summary>
	public static void RaisePurchaseIAPProductCallback(string result, string skuId, Transaction purchaseData, string moreInfo)
	{
		if (GameMECOManager.OnPurchaseIAPProductCallback != null)
		{
			GameMECOManager.OnPurchaseIAPProductCallback(result, skuId, purchaseData, moreInfo);
		}
	}

	public bool Purchasing
	{
		get
		{
			return purchasing;
		}
	}

	private static InAppPurchaserBase InAppPurchaser
	{
		get
		{
			return InAppPurchasePackage.instance.InAppPurchaser;
		}
	}

	public Coroutines Coroutines
	{
		get
		{
			return ZDKPackageManager.Coroutines;
		}
	}

	/// <summary>
	/// Raised from the completed handler after the currencies are granted but before the FGWP item
	/// is granted and the user data is saved.
	/// </summary>
	public static void RaisePurchaseSuccessful(string itemCode, ProtoInAppPurchase protoInAppPurchase)
	{
		if (GameMECOManager.PurchaseSuccessful != null)
		{
			GameMECOManager.PurchaseSuccessful(itemCode, protoInAppPurchase);
		}
	}

	public bool IsPurchaseAllowed
	{
		get
		{
			return this.isPurchaseAllowed;
		}
	}

	/// <summary>
	/// True only when the runtime setting equals 1; a missing setting or any other value hides the
	/// close button.
	/// </summary>
	private bool showCloseButton
	{
		get
		{
			return SVZRuntime.GetOrDefault("ShowPurchaseCloseButton", 0) == 1;
		}
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Reuses the open dialog by swapping its text, or opens a new one, then marks it ready with
	/// the back button mapped to action 0 and no back-button message; returns true once configured.
	/// </summary>
	private bool ShowDialog(string titleLocKey, string bodyLocKey, params string[] actionLocKeys)
	{
		if (this != null)
		{
			if (this.multifunctiondialog != null)
			{
				this.multifunctiondialog.SetLocKeys(titleLocKey, bodyLocKey, actionLocKeys);
			}
			else
			{
				this.multifunctiondialog = SVGenericMultifunctionDialog.OpenLocalized(titleLocKey, bodyLocKey, actionLocKeys);
			}
			this.multifunctiondialog.SwitchToReady();
			this.multifunctiondialog.HardwareBackButtonIndex = 0;
			this.multifunctiondialog.HardwareBackButtonMessage = null;
			this.multifunctiondialog.ShowCloseButton = this.showCloseButton;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true if at least one item was added; returns false on a null argument, an itemID
	/// unknown to the proto database or nothing granted.
	/// </summary>
	public bool GrantItem(string itemID, int amount, string itemCode)
	{
		bool result = false;
		if (itemID == null || itemCode == null)
		{
			return false;
		}
		IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
		if (marketItem != null)
		{
			int groupCount = SVEntitiesManager.GetWorldEntitiesByGroupName(marketItem.groupName).Count;
			int grantCount = amount;
			if (marketItem.groupLimit > 0)
			{
				// With a positive groupLimit, the grant is capped by the free slots and each unit
				// gets its own id: the last two characters are replaced by the next count in two
				// digits. For example "statue01" with limit 5, 2 existing and amount 4 grants
				// min(4, 3) = 3 items: "statue03", "statue04", "statue05". A full group gives a
				// count of zero or less, so the loop adds nothing.
				grantCount = Math.Min(amount, marketItem.groupLimit - groupCount);
				for (int i = 0; i < grantCount; i++)
				{
					string baseId = itemID.Substring(0, itemID.Length - 2);
					int index = ++groupCount;
					itemID = baseId + index.ToString("D2");
					marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
					if (marketItem != null)
					{
						InventoryHelper.GrantedMarketItems.Add(itemID, 1, "MecoManagerGrant", false, null, true);
						result = true;
					}
					else
					{
						// Numbered ids missing from the proto database are logged and skipped, so
						// fewer than grantCount items may be added.
						SVDebugLog.SplunkLog("MECOVBK: GrantItem(" + itemID + ") for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid), string.Empty, string.Empty, false);
					}
				}
			}
			else
			{
				// Without a group limit the whole amount is added under the original id in a
				// single call.
				InventoryHelper.GrantedMarketItems.Add(itemID, grantCount, "MecoManagerGrant", false, null, true);
				result = true;
			}
		}
		return result;
	}

	public static GameMECOManager Singleton
	{
		get
		{
			if (GameMECOManager.instance == null)
			{
				GameMECOManager.instance = new GameMECOManager();
			}
			return GameMECOManager.instance;
		}
	}

	/// <summary>
	/// Removing each handler before adding it keeps repeated Initialize calls from subscribing
	/// twice, since delegates for the same instance and method compare equal. This must run before
	/// PurchaseItem, or this class never sees the outcome.
	/// </summary>
	public void Initialize()
	{
		GameMECOManager.InAppPurchaser.PurchaseCancelled -= new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseCancelled);
		GameMECOManager.InAppPurchaser.PurchaseFailed -= new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseFailed);
		GameMECOManager.InAppPurchaser.PurchaseCompleted -= new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseCompleted);
		GameMECOManager.InAppPurchaser.PurchasePendingApprovalOccurred -= new EventHandler<TransactionEventArgs>(this.HandleOnPurchasePendingApproval);
		GameMECOManager.InAppPurchaser.PurchaseRestored -= new EventHandler<PurchaseRestoredEventArgs>(this.HandleOnPurchaseRestored);
		GameMECOManager.InAppPurchaser.PurchaseWarningOccurred -= new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseWarning);
		GameMECOManager.InAppPurchaser.PurchaseCancelled += new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseCancelled);
		GameMECOManager.InAppPurchaser.PurchaseFailed += new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseFailed);
		GameMECOManager.InAppPurchaser.PurchaseCompleted += new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseCompleted);
		GameMECOManager.InAppPurchaser.PurchasePendingApprovalOccurred += new EventHandler<TransactionEventArgs>(this.HandleOnPurchasePendingApproval);
		GameMECOManager.InAppPurchaser.PurchaseRestored += new EventHandler<PurchaseRestoredEventArgs>(this.HandleOnPurchaseRestored);
		GameMECOManager.InAppPurchaser.PurchaseWarningOccurred += new EventHandler<TransactionEventArgs>(this.HandleOnPurchaseWarning);
	}

	private void HandleOnPurchaseWarning(object sender, TransactionEventArgs e)
	{
		PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
		string itemId = (purchasableItem != null) ? purchasableItem.Id : null;
		// Raised before the dialog, so subscribers learn of the warning even if no dialog opens.
		GameMECOManager.RaisePurchaseIAPProductCallback("warning", itemId, null, "Purchase Warning");
		if (this.ShowDialog("MECO_WarningTitle", "MECO_WarningBody", new string[]
		{
			"OK"
		}))
		{
			// Purchases are blocked only when the dialog was shown, and stay blocked until another
			// handler re-enables them.
			this.isPurchaseAllowed = false;
			SVEngineNotifications.RaiseDiablePurchase();
		}
	}

	/// <summary>
	/// Restoring only closes the dialog and clears the stored bonus and FGWP; it grants nothing and
	/// leaves the purchase flags as they are.
	/// </summary>
	private void HandleOnPurchaseRestored(object sender, PurchaseRestoredEventArgs e)
	{
		if (this != null && this.multifunctiondialog != null)
		{
			this.multifunctiondialog.SwitchToReady();
			this.multifunctiondialog.Close();
		}
		PlayerPrefs.DeleteKey("MECO_BONUS_AMOUNT");
		PlayerPrefs.DeleteKey("FGWP");
		PlayerPrefs.Save();
	}

	private void HandleOnPurchasePendingApproval(object sender, TransactionEventArgs e)
	{
		PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
		string itemId = (purchasableItem != null) ? purchasableItem.Id : null;
		// Counted in stats as a failure, yet the lines below re-enable purchasing so the player is
		// not locked out.
		StatManager.Instance.TrackCount("hud_clicks", "in_app_purchase", "purchase", "failure", itemId, "Purchase Pending Approval", 1);
		this.ShowDialog("MECO_PendingApprovalTitle", "MECO_PendingApprovalBody", new string[]
		{
			"OK"
		});
		this.isPurchaseAllowed = true;
		GameMECOManager.purchasing = false;
		SVEngineNotifications.RaiseEnablePurchase();
	}

	/// <summary>
	/// Only a Completed transaction is granted; transactions in other states are only logged.
	/// </summary>
	private void HandleOnPurchaseCompleted(object sender, TransactionEventArgs e)
	{
		if (e.Transaction.State != Transaction.TransactionState.Completed)
		{
			if (e.Transaction.State != Transaction.TransactionState.Pending || e.Transaction.State != Transaction.TransactionState.PendingApproval)
			{
				SVDebugLog.SplunkLog("MECOVBK: HandleOnPurchaseCompleted " + e.Transaction.TransactionId + " for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid) + "did not complete State=" + e.Transaction.State, string.Empty, string.Empty, false);
			}
		}
		else
		{
			// The in-memory digest catches repeats within this run; such repeats also skip
			// FinishTransaction further down.
			if (GameMECOManager._purchaseDigest.ContainsKey(e.Transaction.TransactionId))
			{
				SVDebugLog.SplunkLog("MECOVBK: PurchaseDigest already contains " + e.Transaction.TransactionId + " for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid), string.Empty, string.Empty, false);
			}
			else
			{
				// PersistGrantHistoryCheck: above 0, PlayerPurchaseTracker is checked and the id
				// is recorded after the currency loop; at 2 it is also recorded before granting,
				// so the id stays recorded even if granting stops partway.
				string grantHistorySetting = "PersistGrantHistoryCheck";
				if ((int)SVProtoDatabase.GetSetting(grantHistorySetting) > 0 && PlayerPurchaseTracker.Instance.HasGrantedTransaction(e.Transaction.TransactionId))
				{
					SVDebugLog.SplunkLog("MECOVBK: Player purchase tracker already contains " + e.Transaction.TransactionId + " for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid), string.Empty, string.Empty, false);
				}
				else
				{
					if ((int)SVProtoDatabase.GetSetting(grantHistorySetting) == 2)
					{
						PlayerPurchaseTracker.Instance.SaveGrantedTransaction(e.Transaction.TransactionId);
					}
					bool granted = false;
					PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
					string purchasedItemCode = purchasableItem.Id;
					ProtoInAppPurchase protoInAppPurchase = null;
					// Prefers the proto id that PurchaseItem stored in the metadata; otherwise
					// falls back to the first proto whose itemCode matches the store id.
					if (e.Transaction.Metadata != null && e.Transaction.Metadata.ContainsKey("MECO_PROTOID"))
					{
						string protoId = (string)e.Transaction.Metadata["MECO_PROTOID"];
						if (!string.IsNullOrEmpty(protoId))
						{
							protoInAppPurchase = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(protoId);
						}
					}
					if (protoInAppPurchase == null)
					{
						protoInAppPurchase = this.FindItemFromItemCodeInProtoDB(purchasedItemCode);
					}
					// When this purchase is itself the TwiceIsNice offer, it is marked accepted
					// here, before granting.
					if (TwiceIsNiceManager.OfferIsTwiceIsNice(protoInAppPurchase))
					{
						TwiceIsNiceManager.AcceptOffer();
					}
					// Deferred check that may open the TwiceIsNice dialog. It returns early unless
					// a proto is known, the manager allows activation, TwiceIsNiceActive evaluates
					// true, select-only mode is off or the proto opts in, and the proto has an
					// offer. It closes the purchase dialog first so the two do not overlap.
					Action TwiceIsNice = delegate
					{
						bool expected = true;
						if (protoInAppPurchase == null)
						{
							return;
						}
						if (!TwiceIsNiceManager.CanActivateOffer())
						{
							return;
						}
						ProtoExpression activeExpression = SVProtoDatabase.GetSetting("TwiceIsNiceActive").expressionValue;
						bool isActive = ProtoExpressionExtensions.EvaluateOrDefault(activeExpression, false) == expected;
						if (!isActive)
						{
							return;
						}
						ProtoExpression selectExpression = SVProtoDatabase.GetSetting("TwiceIsNiceSelect").expressionValue;
						bool selectOnly = ProtoExpressionExtensions.EvaluateOrDefault(selectExpression, false) == expected;
						if (selectOnly && !protoInAppPurchase.twiceIsNiceSelect)
						{
							return;
						}
						if (!TwiceIsNiceManager.OfferHasTwiceIsNice(protoInAppPurchase))
						{
							return;
						}
						if (this != null && this.multifunctiondialog != null)
						{
							this.multifunctiondialog.SwitchToReady();
							this.multifunctiondialog.Close();
						}
						TwiceIsNiceManager.ActivateOffer(protoInAppPurchase);
						TwiceIsNiceHUD.OpenDialog();
					};
					AllianceInfo allianceInfo = AllianceManager.CurrentAlliance;
					bool inAlliance = allianceInfo != null;
					// The gift option applies only when social buy is active and the player
					// belongs to an alliance.
					bool socialBuy = SocialBuyManager.IsSocialBuyActive() && inAlliance;
					if (this != null && this.multifunctiondialog != null)
					{
						this.multifunctiondialog.SwitchToReady();
						this.multifunctiondialog.Close();
					}
					int bonusAmount = TwiceIsNiceManager.GetBonusAmount(protoInAppPurchase);
					int fgwpAmount = 0;
					string fgwpItemId = string.Empty;
					// The stored value has the form "itemId,amount": "wood,5" gives item "wood"
					// and amount 5, a value without a comma gives amount 0, and a non-numeric
					// amount makes int.Parse throw.
					string fgwpItemIdAndAmount = PlayerPrefs.GetString("FGWP", string.Empty);
					if (fgwpItemIdAndAmount != string.Empty)
					{
						string[] parts = fgwpItemIdAndAmount.Split(new char[]
						{
							','
						});
						fgwpItemId = parts[0];
						fgwpAmount = ((parts.Length <= 1) ? 0 : int.Parse(parts[1]));
					}
					// The callback only sprays visual doobers and may run TwiceIsNice or send a
					// gift; the actual grant happens after Open returns and does not depend on the
					// callback.
					InAppPurchaseThankYouDialog.Open(protoInAppPurchase, socialBuy, bonusAmount, fgwpItemId, delegate(bool sendGift)
					{
						if (purchasedItemCode != null && purchasedItemCode.Length > 0 && protoInAppPurchase != null)
						{
							int bonus = PlayerPrefs.GetInt("MECO_BONUS_AMOUNT", 0);
							int sprayIndex = 0;
							// Sprays start from the screen centre, 10 units in front of the UI
							// camera; sprayIndex counts only the resources actually sprayed.
							Vector3 sprayOrigin = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f));
							foreach (KeyValuePair<string, int> currencyAmount in protoInAppPurchase.currencyAmounts)
							{
								string currencyId = WellezoConvert.ToStringInvariant(currencyAmount.Key);
								int quantity = currencyAmount.Value + bonus;
								ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyId);
								if (inventoryItem != null)
								{
									SVUIManager.Instance.SprayUIDoobersForResource(currencyId, quantity, 1, sprayOrigin, 0f, false, sprayIndex, default(Color), true, true, 0f, 0f);
									sprayIndex++;
								}
							}
							if (fgwpAmount > 0)
							{
								ProtoInventoryItem fgwpInventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(fgwpItemId);
								if (fgwpInventoryItem != null)
								{
									SVUIManager.Instance.SprayUIDoobersForResource(fgwpItemId, fgwpAmount, 1, sprayOrigin, 0f, false, sprayIndex++, default(Color), true, true, 3f, 0f);
								}
							}
						}
						// TwiceIsNice is offered only when no FGWP string was stored for this
						// purchase.
						if (fgwpItemIdAndAmount == string.Empty)
						{
							TwiceIsNice();
						}
						// A gift is sent only when social buy applied and the player chose to send
						// it.
						if (!socialBuy || !sendGift)
						{
							return;
						}
						if (protoInAppPurchase != null)
						{
							SocialBuyManager.TriggerGift(protoInAppPurchase, e.Transaction.TransactionId);
						}
					});
					if (purchasedItemCode != null && purchasedItemCode.Length > 0)
					{
						if (protoInAppPurchase != null)
						{
							int grantedCount = 0;
							// The bonus is added to every currency amount: with currencyAmounts
							// {gems: 100, coins: 500} and a bonus of 20, the player gets 120 gems
							// and 520 coins.
							int bonus = PlayerPrefs.GetInt("MECO_BONUS_AMOUNT", 0);
							SVPlayer player = SVPlayer.Instance;
							SVInventory inventory = player.GetInventory("currency");
							foreach (KeyValuePair<string, int> currencyAmount in protoInAppPurchase.currencyAmounts)
							{
								string currencyId = WellezoConvert.ToStringInvariant(currencyAmount.Key);
								int amount = currencyAmount.Value + bonus;
								SVEngineNotifications.RaisePremiumCurrencyPurchased(currencyId, amount);
								ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyId);
								IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(currencyId);
								// Inventory items go straight into the currency inventory with a
								// source tag built from the item code and transaction id; market
								// items go through GrantItem; anything else is logged and skipped.
								if (inventoryItem != null)
								{
									inventory.Add(currencyId, amount, "IAP_" + purchasedItemCode + "_" + e.Transaction.TransactionId, true, null, false);
									grantedCount++;
									StatManager.Instance.TrackEconomy(amount, currencyId, "inflow", "purchase_iap_product", purchasedItemCode, protoInAppPurchase.id, e.Transaction.TransactionId);
								}
								else if (marketItem != null)
								{
									this.GrantItem(currencyId, amount, purchasedItemCode);
									StatManager.Instance.TrackEconomy(amount, currencyId, "inflow", "purchase_iap_product", purchasedItemCode, protoInAppPurchase.id, e.Transaction.TransactionId);
								}
								else
								{
									SVDebugLog.SplunkLog("MECOVBK: Cannot find proto item: " + currencyId + " to grant for userzid: " + DapiClientV2.Singleton.CurrentSessionObject.Zid.ToString() + " for transaction id: " + e.Transaction.TransactionId, string.Empty, string.Empty, false);
								}
							}
							if ((int)SVProtoDatabase.GetSetting(grantHistorySetting) > 0)
							{
								PlayerPurchaseTracker.Instance.SaveGrantedTransaction(e.Transaction.TransactionId);
							}
							// grantedCount counts only inventory-item grants, so a purchase made
							// only of market items is also logged here.
							if (grantedCount == 0)
							{
								SVDebugLog.SplunkLog("MECOVBK: Did not actually grant anything for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, string.Empty, string.Empty, false);
							}
							// Substring matches on the store item code set one-time flags and
							// stats; only the first matching branch runs.
							if (purchasedItemCode.Contains("lighthouse_starter_pack"))
							{
								InventoryHelper.Flags.Add("LighthouseStarterPack", 1, "Purchased", false, null, true);
							}
							else if (purchasedItemCode.Contains("starterpack"))
							{
								InventoryHelper.SetFlag(StarterPackPanel.DidBuyStarterPack, 1);
								StatManager.Instance.TrackCount("hud_clicks", "motd", "starter_pack", "purchase", protoInAppPurchase.id, 1);
							}
							else if (purchasedItemCode.Contains("deeplapserpack"))
							{
								StatManager.Instance.TrackCount("hud_clicks", "motd", "lapser_pack", "purchase", protoInAppPurchase.id, 1);
							}
							else if (purchasedItemCode.Contains("special_pack"))
							{
								InventoryHelper.SetFlag(StarterPackPanel.DidBuyKindlePack, 1);
							}
							// Falls back to the catalog's USD amount when the store reports no
							// positive price; the same value feeds the purchase tracker and
							// acquisition tracking.
							decimal price = purchasableItem.PriceAmount;
							if (price <= default(decimal) && purchasableItem.CatalogInfo != null)
							{
								price = purchasableItem.CatalogInfo.UsdAmount;
							}
							PlayerPurchaseTracker.Instance.UpdatePurchaseData(purchasableItem.Id, (float)price, SVTime.CurrentUnix(), 1u);
							GameMECOManager.RaisePurchaseSuccessful(purchasedItemCode, protoInAppPurchase);
							// The FGWP item is granted after the main purchase; among inventory
							// items, only special, soft or hard currencies get economy tracking.
							if (fgwpAmount > 0)
							{
								ProtoInventoryItem fgwpInventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(fgwpItemId);
								IProtoMarketItem fgwpMarketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(fgwpItemId);
								if (fgwpInventoryItem != null)
								{
									List<string> currencyNames = new List<string>(GameProtoDatabase.GetSpecialCostCurrencyNames());
									currencyNames.Add(GameProtoDatabase.GetSoftCostCurrencyName());
									currencyNames.Add(GameProtoDatabase.GetHardCostCurrencyName());
									inventory.Add(fgwpItemId, fgwpAmount, "IAP_FGWP_" + purchasedItemCode + "_" + e.Transaction.TransactionId, true, null, false);
									if (currencyNames.Contains(fgwpItemId))
									{
										StatManager.Instance.TrackEconomy(fgwpAmount, fgwpItemId, "inflow", "purchase_iap_product_fgwp", purchasedItemCode, null, null);
										StatManager.Instance.TrackCount("hud_clicks", "purchase_fgwp", purchasedItemCode, fgwpItemId, string.Empty, fgwpAmount.ToString(), 1);
									}
								}
								else if (fgwpMarketItem != null && this.GrantItem(fgwpItemId, fgwpAmount, purchasedItemCode))
								{
									StatManager.Instance.TrackCount("hud_clicks", "purchase_fgwp", purchasedItemCode, fgwpItemId, string.Empty, fgwpAmount.ToString(), 1);
								}
							}
							InventoryHelper.AddProgress(1);
							// Saves right after granting; if the interrupting save fails, a later
							// save is requested instead of syncing to the cloud.
							if (SVGameManager.Instance.InterruptAndSaveUserBlob())
							{
								SVGameManager.CloudSyncNow(null);
							}
							else
							{
								SVDebugLog.SplunkLog("MECOVBK: InterruptAndSaveUserBlob failed, requesting save. For userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, string.Empty, string.Empty, false);
								SVGameManager.RequestSaveUserBlob();
							}
							// Added only on the granted path; Add would throw on a duplicate key,
							// which the ContainsKey check above rules out.
							GameMECOManager._purchaseDigest.Add(e.Transaction.TransactionId, "1");
							DapiClientV2.Singleton.SaveQueuedStatsToNonvolatileStorage(!NetStatus.IsOnline());
							string signature = null;
							// Only GooglePlayTransaction instances carry a signature; other
							// transactions pass null.
							if (e.Transaction is GooglePlayTransaction)
							{
								signature = (e.Transaction as GooglePlayTransaction).Signature;
							}
							TransactionInfo transactionInfo = new TransactionInfo(e.Transaction.TransactionId, e.Transaction.ReceiptData, signature);
							UATrackerInitializer.TrackPurchase(purchasableItem.Currency, (double)price, transactionInfo);
							granted = true;
						}
						else
						{
							SVDebugLog.SplunkLog("MECOVBK: ProtoInAppPurchase is null when handling purchase. For userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, string.Empty, string.Empty, false);
							granted = false;
						}
					}
					else
					{
						SVDebugLog.SplunkLog("MECOVBK: PurchaseItemCode is null while handling purchase. for userzid: " + WellezoConvert.ToStringInvariant((object)DapiClientV2.Singleton.CurrentSessionObject.Zid) + " for transaction id: " + e.Transaction.TransactionId, string.Empty, string.Empty, false);
						granted = false;
					}
					// The stored bonus and FGWP are cleared only after a successful grant;
					// otherwise they stay in PlayerPrefs.
					if (granted)
					{
						PlayerPrefs.DeleteKey("MECO_BONUS_AMOUNT");
						PlayerPrefs.DeleteKey("FGWP");
						PlayerPrefs.Save();
					}
					// These steps run whether or not anything was granted: the success callback
					// fires, purchases are re-enabled and the transaction is finished with the
					// purchaser.
					GameMECOManager.RaisePurchaseIAPProductCallback("success", purchasableItem.Id, e.Transaction, "Purchase Finished");
					this.isPurchaseAllowed = true;
					SVEngineNotifications.RaiseEnablePurchase();
					GameMECOManager.purchasing = false;
					GameMECOManager.InAppPurchaser.FinishTransaction(e.Transaction);
				}
			}
		}
	}

	/// <summary>
	/// Shows an error whose body key comes from GetMessage, then clears the stored bonus and FGWP
	/// and re-enables purchasing.
	/// </summary>
	private void HandleOnPurchaseFailed(object sender, TransactionEventArgs e)
	{
		PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
		string itemId = (purchasableItem != null) ? purchasableItem.Id : null;
		InAppPurchaseStatus status = e.Transaction.Status;
		// The callback text carries both the status and the store's error message.
		GameMECOManager.RaisePurchaseIAPProductCallback("failure", itemId, null, "Purchase Error " + WellezoConvert.ToStringInvariant(status) + ": " + e.Transaction.ErrorMessage);
		this.ShowDialog("MECO_ErrorTitle", this.GetMessage(e.Transaction.Status), new string[]
		{
			"OK"
		});
		GameMECOManager.purchasing = false;
		PlayerPrefs.DeleteKey("MECO_BONUS_AMOUNT");
		PlayerPrefs.DeleteKey("FGWP");
		PlayerPrefs.Save();
		this.isPurchaseAllowed = true;
		SVEngineNotifications.RaiseEnablePurchase();
	}

	/// <summary>
	/// Cancellation closes the dialog and clears the stored values, but leaves purchasing and
	/// isPurchaseAllowed unchanged.
	/// </summary>
	private void HandleOnPurchaseCancelled(object sender, TransactionEventArgs e)
	{
		PurchasableItem purchasableItem = IAPManager.GetPurchasableItem(e.Transaction);
		string itemId = null;
		if (purchasableItem != null)
		{
			itemId = purchasableItem.Id;
		}
		GameMECOManager.RaisePurchaseIAPProductCallback("cancel", itemId, null, "Purchase Canceled");
		if (this != null && this.multifunctiondialog != null)
		{
			this.multifunctiondialog.SwitchToReady();
			this.multifunctiondialog.Close();
		}
		PlayerPrefs.DeleteKey("MECO_BONUS_AMOUNT");
		PlayerPrefs.DeleteKey("FGWP");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saves the bonus and FGWP to PlayerPrefs even when it then returns early for a null or empty
	/// itemCode, or for one the purchaser does not list.
	/// </summary>
	public void PurchaseItem(ProtoInAppPurchase iap, int bonus = 0, string fgwpItemAndAmount = "")
	{
		string itemCode = iap.itemCode;
		PlayerPrefs.SetInt("MECO_BONUS_AMOUNT", bonus);
		PlayerPrefs.SetString("FGWP", fgwpItemAndAmount);
		PlayerPrefs.Save();
		if (itemCode != null && itemCode.Length < 1)
		{
			return;
		}
		if (itemCode == null)
		{
			return;
		}
		PurchasableItem item = null;
		if (GameMECOManager.InAppPurchaser.PurchasableItemsById.TryGetValue(itemCode, out item))
		{
			this.multifunctiondialog = SVGenericMultifunctionDialog.OpenLocalized("MECO_PurchaseTitle", "MECO_PurchaseBody", new string[]
			{
				"OK"
			});
			this.multifunctiondialog.ShowCloseButton = this.showCloseButton;
			// While the request is pending, the hardware back button runs
			// BackButtonDisabledToaster; ShowDialog later sets this message back to null.
			this.multifunctiondialog.HardwareBackButtonMessage = new Action(this.BackButtonDisabledToaster);
			this.multifunctiondialog.SwitchToWaiting();
			Dictionary<string, object> metadata = new Dictionary<string, object>(0);
			// The proto id travels with the request so HandleOnPurchaseCompleted can look it up
			// directly.
			metadata.Add("MECO_PROTOID", iap.id);
			PurchaseRequest request = PurchaseRequest.CreateRequest(item.ProductId, metadata);
			GameMECOManager.InAppPurchaser.Purchase(request);
		}
	}

	private void BackButtonDisabledToaster()
	{
		ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "Toaster_BackButtonDisabledMECO", new object[0]));
	}

	/// <summary>
	/// Linear scan: if several protos share an itemCode, the first in dictionary order wins;
	/// returns null if none match.
	/// </summary>
	private ProtoInAppPurchase FindItemFromItemCodeInProtoDB(string itemCode)
	{
		Dictionary<string, ProtoInAppPurchase> purchases = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true);
		ProtoInAppPurchase result = null;
		foreach (KeyValuePair<string, ProtoInAppPurchase> entry in purchases)
		{
			if (entry.Value.itemCode == itemCode)
			{
				result = entry.Value;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns a localization key. Being offline overrides any status, and every status other than
	/// InitializationError gives the unknown-error key. InitializationError gives a
	/// billing-not-supported key that depends on the device manufacturer.
	/// </summary>
	public string GetMessage(InAppPurchaseStatus status = InAppPurchaseStatus.Unknown)
	{
		if (!NetStatus.IsOnline())
		{
			return "MECO_Error_Offline";
		}
		if (status != InAppPurchaseStatus.InitializationError)
		{
			return "MECO_Error_UnknownError";
		}
		string result = "MECO_Error_UnknownError";
		result = "MECO_Error_BillingNotSupportedGooglePlay";
		if (WellezoConstants.Amazon == SVPlugin.GetManufacturer())
		{
			result = "MECO_Error_BillingNotSupportedKindle";
		}
		return result;
	}

	/// <summary>
	/// False when the proto is null or its itemCode is not among the purchaser's items.
	/// </summary>
	public bool IsOnSale(ProtoInAppPurchase protoPurchase)
	{
		PurchasableItem purchasableItem = null;
		return protoPurchase != null && GameMECOManager.InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem) && IAPExtension.IAPHelper.IsOnSale(purchasableItem);
	}

	/// <summary>
	/// Returns 0 for a null proto or an unknown item code; discountType is always set to empty.
	/// </summary>
	public int GetSaleDiscount(ProtoInAppPurchase protoPurchase, out string discountType)
	{
		int result = 0;
		discountType = string.Empty;
		PurchasableItem purchasableItem = null;
		if (protoPurchase != null && GameMECOManager.InAppPurchaser.PurchasableItemsById.TryGetValue(protoPurchase.itemCode, out purchasableItem))
		{
			result = IAPExtension.IAPHelper.GetDiscountPercent(purchasableItem);
		}
		return result;
	}
}
}
