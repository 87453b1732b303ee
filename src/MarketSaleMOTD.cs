/*
 * Shows current market flash sales on an MOTD card. Start refreshes the flash sale list and
 * dismisses the card when there are no sales or no layout groups. Otherwise it activates one
 * layout group chosen by the number of sales and fills that group's icons. The okay button closes
 * the card and goes to the flash sale in the market.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MarketSaleMOTD : MonoBehaviour, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    public GameObject[] StoreItemGroups;
    
    // === Functions ===

    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        ItemManager.Instance.RefreshFlashSales(false);
        List<IProtoMarketItem> flashSaleList = ItemManager.Instance.FlashSalesInMarket;
        if (flashSaleList.Count == 0 || this.StoreItemGroups == null || this.StoreItemGroups.Length == 0)
        {
            this.MotdMainDialog.DismissCardNow(this);
            return;
        }
        
        foreach (var group in this.StoreItemGroups)
        {
            group.SetActive(false);
        }

        // The group index follows the sale count, clamped to the groups available. For example, 1
        // sale picks group 0, and 5 sales with 3 groups picks group 2.
        int index = Mathf.Clamp(flashSaleList.Count, 1, this.StoreItemGroups.Length) - 1;
        var activeGroup = this.StoreItemGroups[index];
        activeGroup.SetActive(true);
        
        List<UISprite> itemIcons = new List<UISprite>();
        {
            // Only sprites named ItemIcon count as item slots, filled in the order
            // GetComponentsInChildren returns them.
            var sprites = activeGroup.GetComponentsInChildren<UISprite>();
            foreach (var sprite in sprites)
            {
                if (sprite.name == "ItemIcon")
                {
                    itemIcons.Add(sprite);
                }
            }
        }
        
        if (itemIcons.Count > 0)
        {
            int i = 0;
            foreach (var itemIcon in itemIcons)
            {
                // Sales beyond the number of icons are not shown, and icons beyond the number of
                // sales are hidden.
                if (i < flashSaleList.Count)
                {
                    IProtoMarketItem item = flashSaleList[i++];
                    UIHelper.SetIcon(item.marketIcon, itemIcon, true);
                    if (item is ProtoHero)
                    {
                        // Hero icons are drawn at half their prefab scale.
                        itemIcon.transform.localScale = itemIcon.transform.localScale*.5f;
                    }
                }
                else
                {
                    itemIcon.gameObject.SetActive(false);
                }
            }
        }

    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
    }

    private void OnOkayClicked()
    {
        ClosePanel();

        if (ItemManager.Instance != null)
        {
        	ItemManager.Instance.GotoFlashSaleInMarket();
        }
    }

    private void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        // Certain Cards will be in their own Dialog, see TourneyCountdownTimerMOTD.cs for an example
        SVDialog dialog = GetComponent<SVDialog>();
        // With no SVDialog here, the card lives inside MotdMainDialog, so closing the host is what
        // removes it.
        if (dialog == null)
        {
            if (MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }    
}
