/*
 * Sells an early-access unlock as an MOTD card in exchange for premium currency. Start records a
 * view stat and fills the price and value labels. The go button records a click and runs the
 * purchase, which checks the balance and asks for confirmation. Once the player confirms, it
 * deducts the cost, grants GiftGrantItemID, sets the purchased flag, re-picks the MOTD cards and
 * calls TreasureHuntingManager.GoThere before closing.
 */
using UnityEngine;

using Legacy.Wellezo.Zdk.ZLocalization;

public class LighthouseEarlyAccessMOTD : MonoBehaviour, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    // === Assets ===
    public UILabel costLabel;
    public UILabel valueLabel;

    // === Meta Data ===
    public const string PurchasedFlag = "LighthouseEarlyAccess_purchased";

	
	// === Asset Data ===
	public string GiftGrantItemID;
	/// <summary>
	/// Fallback price; Start replaces it with the LighthouseEarlyAccessCost setting.
	/// </summary>
	private int BuyKeyCost = 1000;


	// === Functions ===

    private void Start()
    {
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "view");

		BuyKeyCost = (int)(SVProtoDatabase.GetSetting("LighthouseEarlyAccessCost"));

        if (costLabel != null)
        {
            costLabel.text = ZLoc.T2("Dialogs", "MOTD_TreasureHuntingIntroEarly_CTAButton_Purchase", "price", WellezoConvert.ToStringInvariant(BuyKeyCost));
        }

        if (valueLabel != null)
        {
			// The advertised value is three times the premium price of Stamp_Rare_01. For example,
			// a price of 175 gives 525, which is also the default used when that item is missing.
			int starValue = 525;
			ProtoInventoryItem starData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>("Stamp_Rare_01");
			if (starData != null)
			{
				starValue = starData.hardCashPrice * 3;
			}
            valueLabel.text = ZLoc.T2("Dialogs", "MOTD_TreasureHuntingIntroEarly_StarburstMessaging", "amount", WellezoConvert.ToStringInvariant(starValue));
        }
    }

    private void OnGoClick()
    {
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "click");
        OnBuyClick();
    }

    private void OnCloseClick()
    {
        ClosePanel();
    }

    private void OnBuyClick()
    {
        SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		string costCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		string statToken = "buy_" + this.MotdData.id;
		// Too little currency raises the need-more-premium-currency notification for the full cost
		// and skips the confirmation.
		if (inventory.GetCount(costCurrency) < this.BuyKeyCost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(statToken, string.Empty, this.BuyKeyCost, null);
			return;
		}
		// The deduction, grant, flag and card re-pick all happen inside the delegate handed to
		// ConfirmCurrencyDeduction, not here.
		InventoryHelper.ConfirmCurrencyDeduction(costCurrency, this.BuyKeyCost, inventory, statToken, delegate
		{
			inventory.Remove(costCurrency, this.BuyKeyCost, statToken, "lighthouse early access");
            GrantItem(GiftGrantItemID);
			StatManager.Instance.TrackEconomy(this.BuyKeyCost, costCurrency, "outflow","buythrough_resources", "early_unlock", "purchase", "lighthouse");

            InventoryHelper.SetFlag(PurchasedFlag, 1);

            // Need to rebuild the card list so that this card is no longer considered an OneTimeMOTD
            MotdManager.Instance.PickCards();
                        
			TreasureHuntingManager.GoThere(false);
            ClosePanel();
		}, null, false, null);
    }

    /// <summary>
    /// The id is looked up as a loot table, a market item and an inventory item independently, so
    /// an id that matches more than one type is granted once per matching type.
    /// </summary>
    private void GrantItem(string itemID)
    {
		IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
		ProtoLootTable lootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(itemID);
		ProtoInventoryItem invItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
		if (lootTable != null)
		{
			LootArgs lootArgs = new LootArgs(lootTable.id);
            LootTableManager.Instance.SpawnDoobersAt( lootArgs , Vector3.zero);
        }
        if (marketItem != null)
        {
            InventoryHelper.GrantedMarketItems.Add(itemID, 1, "LighthouseEarlyAccessMOTD");
        }
        if (invItem != null)
        {
            SVUIManager.Instance.SprayDoobersForResource(invItem.id, 1, 1, Vector3.zero);
        }
    }

    public void ClosePanel()
    {
		// Records a close stat on every close, including the one after a purchase.
		StatManager.Instance.TrackCount("hud_clicks", "motd", name, "close");
        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }        
}
