using Legacy.Wellezo.Zdk.ZLocalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Countdown for a lighthouse shipment; the wait can be skipped with premium currency, and the
/// dialog closes by itself when the time runs out.
/// </summary>
public class LighthouseMerchantWaitDialog : MonoBehaviour
{
	public event System.Action SkipWait;

	// All data necessary to display the merchant offers being waited for/purchased
	public GameObject MerchantOfferPreviewCellPrefab;
	public GameObject ItemGrid;

	public UILabel TimeLabel;
	public SVButtonCallDelegate SkipWaitButton;
	public UILabel SkipWaitButtonLabel;

	private long _merchantTimestamp;
	private int _waitSeconds;

	// Managers
	private MerchantManager _merchantManager;

	// Merchant offers
	private List<MerchantOffer> _offers;

	/// <summary>
	/// Static and initialised to zero.
	/// </summary>
	public static Vector3 DoobersFrom = Vector3.zero;

	// Current cost of the SkipWaitButton
	private int buyThroughCost = 99;

	private void Update()
	{
		// Remaining time = waitSeconds - (now - timestamp). For example, a wait of 3600 s started
		// 600 s ago leaves 3000 s.
		long dt = SVTime.CurrentUnix() - _merchantTimestamp;
		int secs = _waitSeconds - (int)dt;
		if (secs <= 0)
		{
			// Close dialog automatically
			SVUIManager.Instance.CloseDialog(gameObject, false);
			return;
		}

		// Calculate the New cost based on time remaining to activation
		buyThroughCost = SVFastFinish.GetFastFinishCost(secs);
		//Localize the CTA button
		SkipWaitButtonLabel.text = ZLoc.T2("Dialogs", "LighthouseShippingOut-cta", "amount", buyThroughCost);

		// Set the remaining time
		TimeLabel.text = SVTime.SecondsAsFormattedString(secs, 2, "dhms%");
	}

	/// <summary>
	/// Initializes the MerchantWaitDialog with its offers, supplying:
	/// the timestamp for full duration calculation, and the total delay duration.
	/// </summary>
	/// <param name="offers">Offers being wait for.</param>
	/// <param name="timestamp">Timestamp of when the offers are activate and move to their final form.</param>
	/// <param name="waitSeconds">Full duration of the activation delay.</param>
	public void Setup(string merchantId, List<MerchantOffer> offers, long timestamp, int waitSeconds)
	{
		_merchantTimestamp = timestamp;
		_waitSeconds = waitSeconds;

		// The button is wired before the early returns below, so skipping stays usable even if a
		// manager or the merchant is missing.
		SkipWaitButton.OnActivateMethod = OnSkipWait;

		_merchantManager = MerchantManager.Instance;
		if (_merchantManager == null) {
			return;
		}
		var merchant = _merchantManager.GetMerchant(merchantId);
		if (merchant == null) {
			return;
		}

		var im = ItemManager.Instance;
		if (im == null) {
			return;
		}

		// Eliminate duplicates
		_offers = offers.GroupBy(f => f.itemId, (key, group) => group.First()).ToList();

		// Display all available offers in the queue
		foreach (var offer in _offers)
		{
			AddOfferPreviewCell(offer);
		}

		// Re-center the grid
		var grid = ItemGrid.GetComponent<UIGrid>();
		// Moves the grid 10 units along z; this adds up if Setup is called more than once.
		grid.transform.localPosition += new Vector3(0f, 0f, -10f);
		grid.Reposition();

		StatManager.Instance.TrackCount("game_actions", "lighthouse_merchant_wait", "view_dialog", "cooldown", string.Empty, string.Empty);
	}

	/// <summary>
	/// Action performed when the "Buy Through" button is pressed.
	/// </summary>
	/// <param name="d"></param>
	private void OnSkipWait(SVButtonCallDelegate d)
	{
		var player = SVPlayer.Instance;
		var inventory = player != null ? player.GetInventory("currency") : null;

		// Get the premium currency id from the proto settings
		// We don't want to hardcode the premium id ("zgold") or the default from SVEngineConfig
		string costCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		// The check is against the cost at the moment of the tap; the confirm callback runs later
		// and removes whatever buyThroughCost holds by then.
		if (inventory.GetCount(costCurrency) >= buyThroughCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(
				costCurrency, 
				buyThroughCost, 
				inventory,
				"LighthouseMerchantSkipWait",
				() => 
				{
					inventory.Remove(costCurrency, buyThroughCost, "LighthouseMerchantSkipWait", null);
					long dt = SVTime.CurrentUnix() - _merchantTimestamp;
					// The remaining seconds are recomputed at confirmation time, so the analytics
					// record the wait that was actually skipped.
					int secs = _waitSeconds - (int)dt;
					StatManager.Instance.TrackEconomy(-buyThroughCost, costCurrency, "outflow", "speedup", "lighthouse", "cooldown", secs.ToStringInvariant());

					// Close this dialog
					SVUIManager.Instance.CloseDialog(gameObject, false);

					// Tell the Lighthouse to finish activation directly
					SkipWait();
				});
		}
		else
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("lighthouse_merchant", string.Empty, buyThroughCost);
		}
	}

	/// <summary>
	/// Adds an offer preview cell based on the supplied MerchantOffer data to
	/// the grid of locked cells.
	/// </summary>
	/// <param name="data"></param>
	public void AddOfferPreviewCell(MerchantOffer data = null)
	{
		// Create locked cell and add it to the grid
		GameObject go = NGUITools.AddChild(ItemGrid, MerchantOfferPreviewCellPrefab);
		MerchantOfferPreviewCell cell = go.GetComponent<MerchantOfferPreviewCell>();
		if (cell != null)
		{
			cell.Setup(data.itemId);
		}
	}

	private void OnDisable()
	{
	}
}
