/*
 * Runs the pre-sale panel where the player picks an item from two vault panels and sets an amount
 * and a price before listing it. PopulatePreSale resets the panel to a disabled state and installs
 * a selection callback on both vaults. Choosing an item enables the controls, sets clamping rules,
 * and seeds starting values. It also wires the sell button to create the offer, finalize the
 * target cell, close the pre-sale and remove the listed amount from inventory. The tab that is
 * active at selection time is kept in a static field and reselected in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Zdk.ZLocalization;

using UnityEngine;

using Math = System.Math;


public class TradeSellPopup : MonoBehaviour
{
    #region Public Properties
    public TradeSellDialog tradeSellDialog;
    public StorageDialog BoathouseVaultPanel;
    public StorageDialog SiloVaultPanel;

    public Transform DialPanel;
    public Transform DialPanelIn;
    public Transform DialPanelOut;

    public UISprite PreSaleIcon;

    public SeafarerScrollCell PreSaleAmount;
    public SeafarerScrollCell PreSalePrice;

    public CheckBoxController PreSaleAllianceOnlyCheckBox;

    public SVButtonCallDelegate PreSaleButton;
    public UILabel PreSaleButtonLabel;

    public UILabel SellItemLabel;
    public UISprite ItemPlusIcon;

    public ToggleTab[] tabs;
    #endregion

    #region Private MonoBehaviour Methods
    void Awake()
    {
        // Until PopulatePreSale installs a real callback, taps on vault items do nothing; both
        // vaults share the same filter and block item removal.
        BoathouseVaultPanel.OverrideAction = delegate(string selectedItem)
        {
            return;
        };
        BoathouseVaultPanel.Filter = VaultFilter;
        BoathouseVaultPanel.AllowItemRemoval = false;

        SiloVaultPanel.OverrideAction = delegate(string selectedItem)
        {
            return;
        };
        SiloVaultPanel.Filter = VaultFilter;
        SiloVaultPanel.AllowItemRemoval = false;
    }

    void Start()
    {
        tabs[TradeSellPopup.mostRecentTab].Select();
    }
    #endregion

    #region Vault Tap Actions
    /// <summary>
    /// Hides blacklisted items and items the player holds fewer of than the item's minimum trade
    /// amount.
    /// </summary>
    private bool VaultFilter(ProtoInventoryItem item)
    {
        if (item.seafaringBlackList)
        {
            return false;
        }

        int currentInventoryCount = InventoryHelper.Currency.GetCount(item.id);

        if (currentInventoryCount < item.minSeafaringAmount)
        {
            return false;
        }
        
        return true;
    }
    #endregion

    #region ActionPanel Tap Actions
    public void OnClose()
    {
        PreSaleButton.GetComponent<UIButton>().isEnabled = false;
        PreSaleButtonLabel.gameObject.SetActive(false);
        PreSaleAmount.EnableUIButtons(false);
        PreSalePrice.EnableUIButtons(false);
    }
    #endregion

    #region Vault Functions
    /// <summary>
    /// Static, so it survives closing the popup; it is set when an item is picked and read in
    /// Start.
    /// </summary>
    public static int mostRecentTab = 0;

    public void PopulatePreSale(TradeSellOfferCell cell)
    {
        StatManager.Instance.TrackCount(
            "game_actions",
            "social_trading",
            "view_sell",
            1);

        PreSaleButton.GetComponent<UIButton>().isEnabled = false;
        PreSaleButtonLabel.gameObject.SetActive(false);
        PreSaleAmount.EnableUIButtons(false);
        PreSalePrice.EnableUIButtons(false);
        ItemPlusIcon.gameObject.SetActive(true);

        TradeSellDialog.SetItemIcon(PreSaleIcon, null);

        if (tradeSellDialog._ftueActive)
        {
            BouncyArrow.RemoveArrow();
            UIHelper.DisableTapOutside(gameObject);
        }
		
        // Clamping rules are cleared before the values are zeroed, so the previous item's limits
        // are not applied to the reset.
        PreSalePrice.CheckValue = null;
        PreSaleAmount.CheckValue = null;

        PreSalePrice.Value = 0;
        PreSaleAmount.Value = 0;

        SellItemLabel.text = ZLoc.T("Dialogs", "FarmersMarket_SellTitleHint", null);

        tradeSellDialog.PlayEmptySellItemSlotAnimation(true);

        BoathouseVaultPanel.Populate();
        SiloVaultPanel.Populate();

        StorageDialog.OverrideActionDelegate selectCallBack = delegate(string selectedItem)
        {
            // Records the index of the first active tab.
            for (int idx = 0; idx < tabs.Length; idx++)
            {
                if(tabs[idx].IsActive)
                {
                    mostRecentTab = idx;
                    break;
                }
            }

            PreSaleButton.GetComponent<UIButton>().isEnabled = true;
            PreSaleButtonLabel.gameObject.SetActive(true);
            PreSaleAmount.EnableUIButtons(true);
            PreSalePrice.EnableUIButtons(true);
            ItemPlusIcon.gameObject.SetActive(false);

            if (tradeSellDialog._ftueActive)
            {
                BouncyArrow.AttachArrow(
                        PreSaleButton.gameObject,
                        BouncyArrow.ArrowDirection.Left,
                        0.3f,
                        -0.15f,
                        BouncyArrow.ArrowStyle.TapXL
                        );

                tradeSellDialog.SpeechForFTUE("seafarer_ftue_sell", true);
            }

            // An empty or unknown selection empties the target cell and closes the pre-sale.
            if (selectedItem == null || selectedItem == string.Empty)
            {
                cell.FinalizeOffer(null);
                tradeSellDialog.ClosePreSale();
                return;
            }

            Dictionary<string, ProtoInventoryItem> itemsDictionary = SVProtoDatabase.GetDataByType<ProtoInventoryItem>();
            ProtoInventoryItem item;

            if (!itemsDictionary.TryGetValue(selectedItem, out item))
            {
                cell.FinalizeOffer(null);
                tradeSellDialog.ClosePreSale();
                return;
            }

            TradeSellDialog.SetItemIcon(PreSaleIcon, item.Icon);
            tradeSellDialog.PlayEmptySellItemSlotAnimation(false);
			string sellItemLabel = ZLoc.T2("Dialogs", "seafarer_sell_item", new object[] { "itemName", item.GetItemNameToken() });
			SellItemLabel.text = sellItemLabel;

            PreSaleButton.OnActivateMethod = delegate(SVButtonCallDelegate dispatchingCompnent)
            {
                bool allianceOnly = PreSaleAllianceOnlyCheckBox != null && PreSaleAllianceOnlyCheckBox.IsActive;
                // The offer uses the amount and price values current at tap time, not the starting
                // values set below.
                SeafarerOffer offer = tradeSellDialog._seafarer.CreateOffer(selectedItem, PreSaleAmount.Value, PreSalePrice.Value, allianceOnly);
                cell.FinalizeOffer(offer);
                tradeSellDialog.ClosePreSale();

                if (tradeSellDialog._ftueActive)
                {
                    BouncyArrow.RemoveArrow();
                    tradeSellDialog.SpeechForFTUE("seafarer_ftue_wait", false);
                    StatManager.Instance.TrackCount(
                        "game_actions",
                        "social_trading",
                        "ftue",
                        "sell",
                        1);
                }

                if (PreSaleAllianceOnlyCheckBox != null && PreSaleAllianceOnlyCheckBox.IsActive)
                {
                    // Unchecks the alliance box after it has been read for this offer.
                    PreSaleAllianceOnlyCheckBox.ToggleActive();
                }
                SVGameNotifications.RaiseTradingSellItem(item.id, PreSaleAmount.Value, allianceOnly);

                // The listed amount is taken out of inventory only after the offer is created and
                // announced.
                InventoryHelper.Currency.Remove(item.id, PreSaleAmount.Value, "TradeSellDialog");
            };

            // The starting price is the item value times the SeafaringDefaultTradePct setting over
            // 100, rounded up below: a value of 7 at 50 gives 3.5 and a price of 4.
            double baseSellPrice = item.value() * (int)SVProtoDatabase.GetSetting("SeafaringDefaultTradePct") / 100.0;
            int minPrice = item.minSeafaringPrice;
            // The upper price bound is the item maximum after the sell-coin boost; the lower bound
            // is unboosted.
            int maxPrice = BoostManager.ApplyBoost(item.maxSeafaringPrice, BoostModifierType.BonusSellCoins, item.id);

            PreSalePrice.CheckValue = delegate(int oldValue, out int newValue)
            {
                newValue = Mathf.Clamp(oldValue, minPrice, maxPrice);
            };

            int minAmount = item.minSeafaringAmount;
            int maxAmount = item.maxSeafaringAmount;

            PreSaleAmount.CheckValue = delegate(int oldValue, out int newValue)
            {
                int currentInventoryCount = InventoryHelper.Currency.GetCount(item.id);
                newValue = Mathf.Clamp(oldValue, minAmount, maxAmount);
                // The amount is clamped to the item's trade range, then to between 1 and the
                // inventory count, which is read afresh on every check.
                newValue = Mathf.Clamp(newValue, 1, currentInventoryCount);
            };

            PreSaleAmount.CommitValue = delegate(int oldValue, int newValue)
            {
                // Shows a limit toaster when the requested amount exceeded maxAmount and no
                // toaster is already showing.
                if (SVToaster.ActiveToaster == null && oldValue > maxAmount)
                {
                    ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_MaxSeafarerSellLimit", new object[] { "amount", newValue, "item", item.GetItemNameToken(maxAmount) }), 2,item.Icon);
                }
                string sellItemLabelText = ZLoc.T2("Dialogs", "seafarer_sell_item", new object[] { "itemName", item.GetItemNameToken(newValue) });
                SellItemLabel.text = sellItemLabelText;
                // The price cell is scaled by the chosen amount.
                PreSalePrice.Scale = newValue;
            };

            // The starting amount is half the held count, rounded down and capped at maxAmount: 15
            // held gives 7, while 30 held with a max of 10 gives 10.
            int maxInvAmount = (int)Math.Floor(InventoryHelper.Currency.GetCount(item.id) / 2d);

            PreSaleAmount.Value = maxAmount > maxInvAmount ? maxInvAmount : maxAmount;

            PreSalePrice.Value = (int)Math.Ceiling(baseSellPrice);
        };
        
        BoathouseVaultPanel.OverrideAction = selectCallBack;
        SiloVaultPanel.OverrideAction = selectCallBack;


        if (tradeSellDialog._ftueActive)
        {
            // When StartFTUE returns true, one Apple_01 is added to inventory and the empty-vault
            // speech is shown; otherwise the selection speech is shown.
            if (BoathouseVaultPanel.StartFTUE())
            {
                InventoryHelper.Currency.Add("Apple_01", 1, "TradeSellDialog", false, null, true);

                tradeSellDialog.SpeechForFTUE("seafarer_ftue_empty", true);
            }
            else
            {
                tradeSellDialog.SpeechForFTUE("seafarer_ftue_select", true);
            }
        }
    }
    #endregion
}
