/*
 * Introduces one market item, set as the public MarketItemID field. The purchase button closes the
 * card and opens the market on that item. Closing shuts the hosting MotdMainDialog, or this object
 * itself when no host is set.
 */
using UnityEngine;

using Legacy.Wellezo.Zdk.ZLocalization;

public class MarketItemIntroMOTD : MonoBehaviour, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    public string MarketItemID;
	
	// === Functions ===
	
    private void OnPurchaseClick()
    {
        CloseAndOpenMarket();
    }

    private void OnCloseClick()
    {
        ClosePanel();
    }

    private void CloseAndOpenMarket()
    {
        ClosePanel();
        
        Market.OpenDialog(MarketItemID);
    }
    
    public void ClosePanel()
    {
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
