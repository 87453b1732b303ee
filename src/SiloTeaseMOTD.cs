/*
 * Silo teaser card that takes its market item id from the card data. Start shows that item's
 * unlock level, and the purchase button closes the main dialog and opens the market on that item.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SiloTeaseMOTD : MonoBehaviour, IMotdData
{
	#region IMotdData implementation

	public ProtoMotd MotdData
	{
		get;
		set;
	}

	public MotdMainDialog MotdMainDialog { get; set; }

	#endregion

	public UILabel UnlockLabel;
	
	/// <summary>
	/// Set only when the card data carries a non-empty market item id; otherwise it stays null.
	/// </summary>
	private string _itemId;
	
	private void Start()
	{
		if (!Application.isPlaying)
			return;

		if (MotdData != null)
		{
			if (!string.IsNullOrEmpty(MotdData.marketItemId))
				_itemId = MotdData.marketItemId;
		}

		if (UnlockLabel != null)
		{
			var item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(_itemId) as IProtoMarketItem;
			if (item != null)
			{
				// The label shows the level from the market item's levelUnlock.
				UnlockLabel.text = ZLoc.T2("Dialogs", "MOTD_Silo_Teaser_Unlock", "level", item.levelUnlock);
			}
		}
	}
	
	#region UI Events
	
	/// <summary>
	/// The market opens with _itemId whether or not Start set it.
	/// </summary>
	private void OnPurchaseClick()
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		Market.OpenDialog(_itemId);
	}
	
	private void OnCloseClick()
	{
		ClosePanel();
	}
	
	public void ClosePanel()
	{
		var dialog = GetComponent<SVDialog>();
		if (dialog == null)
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
	
	#endregion
}
