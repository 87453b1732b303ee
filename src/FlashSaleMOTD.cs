/*
 * Shows a limited-time sale card in one of two modes: discounted hard-currency packages or
 * flash-sale market items. Start runs the static requirement check, hides every sale group and
 * fills one group chosen by card type. It dismisses the card through the main dialog whenever the
 * data or layout does not fit. The currency mode records the offered item codes and listens for
 * purchase success, so a matching purchase logs a stat and closes the card. Update counts down to
 * the card's expiration and dismisses it at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Zdk;

public class FlashSaleMOTD : IAPPanel, IMotdData
{
    public GameObject TimerGroup;
    public UILabel TimerTimeLabel;
    public FlashSaleGroup[] SaleGroups;
    public static event Action OnFlashSaleStarted;

    /// <summary>
    /// Item codes offered by the currency sale. OnPurchaseSuccessful matches incoming purchases
    /// against this list.
    /// </summary>
    private List<string> itemCodes = new List<string>(0);
    /// <summary>
    /// StartCurrencySale requires at least three sale groups so that this index exists.
    /// </summary>
    private const int CURRENCY_SALE_GROUP_INDEX = 2;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    private void Awake()
    {
        SVEngineNotifications.DisablePurchaseEvent += this.DisableInAppPurchase;
        SVEngineNotifications.EnablePurchaseEvent += this.EnableInAppPurchase;
    }

    /// <summary>
    /// Returns null when the card may show, or else a reason string. Later checks overwrite earlier
    /// reasons. A non-sale card type leaves onSale false and variant 0, so its result ends as
    /// "Experiment missing" rather than "not a flash sale".
    /// </summary>
    public static string CheckRequirements(ProtoMotd card)
    {
        string result = null;
        int variant = 0;
        bool onSale = false;

        switch (card.cardType)
        {
            case MotdCardType.FlashSale:
                variant = EosManager.Instance.GetExperimentVariantAsInt("tt_flash_sale");
                var salePackages = IAPManager.GetSalePackagesOfType(IAPPageCurrencyType.HardCurrency);
                foreach (var iap in salePackages)
                {
                    if (iap.isSaleItem)
                    {
                        onSale = true;
                        break;
                    }
                }
                break;
            case MotdCardType.MarketSale:
                variant = EosManager.Instance.GetExperimentVariantAsInt("tt_flash_sale_market_items");
                onSale = ItemManager.Instance.AnyFlashSalesInMarket();
                break;
            default:
                result = "not a flash sale";
                break;
        }

        // An assigned experiment variant with nothing actually on sale is also logged as an error
        // below, so the store data can be checked.
        if (!onSale)
        {
            result = "nothing on sale for variant=" + variant;
        }

        if (variant == 0)
        {
            result = "Experiment missing";
        }
        if (!onSale && variant > 0)
        {
            SVDebugLog.SplunkLogError("FlashSaleMOTD.CheckRequirements onSale=false && flashSaleVariant=" + variant + " -- STORE PROBLEM?",
                string.Empty, string.Empty);
        }

        return result;
    }

    new void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Cards failing the requirement check are dismissed before any group is shown or any
        // listener is added.
        string checkFailed = CheckRequirements(MotdData);
        if (checkFailed != null)
        {
            MotdMainDialog.DismissCardNow(this);
            return;
        }

        // All groups start hidden so that only the one picked by the mode below is visible.
        foreach (var saleGroup in SaleGroups)
        {
            saleGroup.gameObject.SetActive(false);
        }

        switch (MotdData.cardType)
        {
            case MotdCardType.FlashSale:
                StartCurrencySale();
                break;
            case MotdCardType.MarketSale:
                StartMarketSale();
                break;
            default:
                MotdMainDialog.DismissCardNow(this);
                break;
        }

        // Initialize is called with no parent or models, and is skipped if the panel was already
        // initialized.
        if (!IsInitialized)
        {
            Initialize(null, null);
        }
    }

    public void ClosePanel()
    {
        var dialogScript = GetComponent<SVDialog>();
        if (dialogScript == null)
        {
            if (this.MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
    }

    private void StartMarketSale()
    {
        TimerGroup.gameObject.SetActive(false);

        ItemManager.Instance.RefreshFlashSales(false);
        var flashSales = ItemManager.Instance.FlashSalesInMarket;
        // Groups are laid out by item count: group N-1 is meant for N items. For example, with 2
        // market flash sales the card needs at least 2 groups, and SaleGroups[1] must have at
        // least 2 cells, or the card is dismissed.
        if (flashSales.Count == 0 || SaleGroups == null || SaleGroups.Count() < flashSales.Count ||
            SaleGroups[flashSales.Count - 1].inAppPurchaseCells.Count() < flashSales.Count)
        {
            MotdMainDialog.DismissCardNow(this);
            return;
        }

        inAppPurchaseCells = SaleGroups[flashSales.Count - 1].inAppPurchaseCells;
        SaleGroups[flashSales.Count - 1].gameObject.SetActive(true);

        // This becomes true only after a cell is set up. If every cell is null, it stays false and
        // the card is dismissed.
        bool successfulSet = false;
        for (int i = 0; i < inAppPurchaseCells.Length; i++)
        {
            FlashSaleCell saleCell = (FlashSaleCell)inAppPurchaseCells[i];
            if (saleCell != null)
            {
                // Cells beyond the number of sales are hidden rather than left with stale content.
                if (i >= flashSales.Count)
                {
                    saleCell.gameObject.SetActive(false);
                    continue;
                }

                // Each cell's button closes the panel. The first cell that fails setup stops the
                // loop, and the card is then dismissed.
                successfulSet = saleCell.SetupMarketItem(flashSales[i], delegate(SVButtonCallDelegate d) { this.ClosePanel(); });
                if (!successfulSet)
                {
                    break;
                }
            }
        }

        if (!successfulSet)
        {
            MotdMainDialog.DismissCardNow(this);
        }
    }

    private void StartCurrencySale()
    {
        // Currency packages need a network connection and a third sale group.
        if (!NetStatus.IsOnline() ||
            SaleGroups == null || SaleGroups.Count() < 3)
        {
            MotdMainDialog.DismissCardNow(this);
            return;
        }

        SaleGroups[CURRENCY_SALE_GROUP_INDEX].gameObject.SetActive(true);
        inAppPurchaseCells = SaleGroups[CURRENCY_SALE_GROUP_INDEX].inAppPurchaseCells;

        // The recommended hard-currency packages replace the current sale packages. Starting the
        // limited-time expiration here fixes the countdown that UpdateTimerLabel reads.
        var inAppPurchases = IAPManager.GetRecommendPackagesOfType(IAPPageCurrencyType.HardCurrency, 0, false, true);

        IAPManager.ReplaceSalePackages(inAppPurchases);
        MotdManager.Instance.StartLimitedTimeExpiration(MotdData);

        if (OnFlashSaleStarted != null)
        {
            OnFlashSaleStarted();
        }

        // The list is cleared before refilling, so only this run's codes are matched on purchase.
        itemCodes.Clear();
        foreach (var iapData in inAppPurchases)
        {
            itemCodes.Add(iapData.itemCode);
        }

        // A non-empty expression takes precedence over the fixed seconds value, and evaluation
        // falls back to 0. A value of 0 means the card has no countdown, so the label is hidden.
        int timerSeconds = ProtoExpressionExtensions.IsNullOrEmpty(MotdData.limitedTimeSecondsExpression)
            ? MotdData.limitedTimeSeconds
            : ProtoExpressionExtensions.EvaluateOrDefault(MotdData.limitedTimeSecondsExpression, 0);
        if (timerSeconds == 0)
        {
            TimerTimeLabel.gameObject.SetActive(false);
        }

        RebuildIAPProductsPanel(inAppPurchases);
        EnableInAppPurchase();
        UpdateTimerLabel();

        // Removed again either in OnDestroy or after the first matching purchase.
        Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        UpdateTimerLabel();
    }

    private void UpdateTimerLabel()
    {
        // Runs every frame from Update. Cards with no time limit (0 seconds) skip the countdown
        // entirely.
        int timerSeconds = ProtoExpressionExtensions.IsNullOrEmpty(MotdData.limitedTimeSecondsExpression)
            ? MotdData.limitedTimeSeconds
            : ProtoExpressionExtensions.EvaluateOrDefault(MotdData.limitedTimeSecondsExpression, 0);
        if (timerSeconds != 0)
        {
            // Negative remaining time is clamped to 0, so an already expired card is dismissed on
            // the next frame.
            int secondsUntil = Mathf.Max(0, (int)MotdManager.SecondsUntil(MotdData.runtimeLimitedTimeExpiration));
            if (secondsUntil <= 0)
            {
                MotdMainDialog.DismissCardNow(this);
                return;
            }

            if (TimerTimeLabel != null)
            {
                string formatted = SVTime.SecondsAsFormattedString(secondsUntil, 2, "dhms%");
                // If formatting yields nothing, a zero-seconds string is shown instead of an empty
                // label.
                if (string.IsNullOrEmpty(formatted))
                {
                    formatted = SVTime.SecondsAsFormattedString(0, int.MaxValue, "s%");
                }
                formatted = formatted.Trim();
                TimerTimeLabel.text = formatted;
            }
        }
    }

    public bool HandleGesture(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            SVUIManager.Instance.CloseDialog(gameObject);
            return true;
        }

        return false;
    }

    /// <summary>
    /// With no SVDialog component, the card is dismissed from the main dialog. If there is no main
    /// dialog either, the event is only logged.
    /// </summary>
    public void OnCloseClicked()
    {
        SVDialog dialogScript = this.GetComponent<SVDialog>();

        if (dialogScript == null)
        {
            if (this.MotdMainDialog == null)
            {
                SVDebugLog.SplunkLog("EventBoardEventViewModel.OnCloseClick dialog=null && MotdMainDialog=null",
                    string.Empty, string.Empty, false);
            }
            else if (this.MotdMainDialog != null)
            {
                this.MotdMainDialog.DismissCardNow(this);
            }
        }
        else
        {
            dialogScript.CloseDialog(false);
        }
    }

    /// <summary>
    /// Unsubscribing here keeps the static and engine events from calling into a destroyed panel.
    /// Listeners of the IAP dialog closed event are then notified.
    /// </summary>
    void OnDestroy()
    {
        Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
        SVEngineNotifications.DisablePurchaseEvent -= this.DisableInAppPurchase;
        SVEngineNotifications.EnablePurchaseEvent -= this.EnableInAppPurchase;
        SVGameNotifications.RaiseIAPDialogClosed();
    }

    private void AddStat(string typeName)
    {
        if (MotdData != null)
        {
            // Experiments whose name contains "lapsed" are counted under a separate placement. The
            // variant number is sent as an invariant string.
            string placement = MotdData.experimentName.Contains("lapsed") ? "lapsed_sale" : "sale";
            int variant = EosManager.Instance.GetExperimentVariantAsInt(MotdData.experimentName);
            StatManager.Instance.TrackCount("hud_clicks", "motd", placement, typeName, WellezoConvert.ToStringInvariant(variant), 1);
        }
    }

    protected override void OnPurchaseRequest(string itemCode)
    {
        AddStat("click_to_purchase");
    }

    private void OnPurchaseSuccessful(string itemCode, ProtoInAppPurchase protoInAppPurchase)
    {
        // Purchases of items this card did not offer are ignored. Unsubscribing before closing
        // stops a repeated success event from counting a second purchase.
        if (itemCodes.Contains(itemCode))
        {
            AddStat("purchase");
            Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
            OnCloseClicked();
        }
    }
}
