/*
 * A seed drag tool for one crop. Setup stores the crop and its seed cell, shows the loot item's
 * icon or falls back to the crop icon, and passes the caller's map objects to the base setup. On
 * each hit, OnEntityInteraction plants by sending the crop id to the hit delegate and stores a
 * successful target in the shared static lastPlanted. If the cell is empty, it opens a buyout
 * dialog once, and buying spends hard currency and then plants. ResourceChanged events for the
 * loot item recolour the count label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CropSeedTool : CropToolBase
{
    private ProtoCrop _protoCrop;
    private CropSeedCell _parentCropCell;
    private Color _defaultLabelColor = Color.black;
    /// <summary>
    /// Set by Setup only when the seed cell starts empty and cleared once the dialog opens, so only
    /// the first empty hit shows it.
    /// </summary>
    bool shouldShowBuyout = false;

    // Use this for initialization
    private void Awake()
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            _defaultLabelColor = label.color;
        }

    }
	void Start () 
    {
        SVEngineNotifications.ResourceChanged +=HandleResourceChanged;
	}

    void OnDestroy()
    {
        SVEngineNotifications.ResourceChanged -=HandleResourceChanged;
    }

    public void Setup(ProtoCrop crop, CropSeedCell cropCell, Transform parent, HashSet<GameObject> mapObjects,
                      GameObject targetObject, bool forceHideArrow)
	{
        _protoCrop = crop;	
        _parentCropCell = cropCell;
        ProtoInventoryItem itm = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(crop.lootItem);

        if (itm != null)
        {
            UIHelper.SetIcon(itm.icon, ModelSprite);
        }
        else
        {
            // Fallback when the crop's loot item id has no proto entry.
            UIHelper.SetIcon(_protoCrop.icon, ModelSprite, true);
        }

        _Setup(parent, mapObjects, targetObject, forceHideArrow);

        UpdateCropLabelColor(_parentCropCell.CropCount);

        if (_parentCropCell.CropCount <= 0)
        {
            shouldShowBuyout = true;
            return;
        }
    }

    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        // Empty cells never plant directly; hits after the dialog has been shown just return.
        if (_parentCropCell.CropCount <= 0)
        {
            if (shouldShowBuyout)
            {
                string title = OutOfResourceDialog.GetTitleText(_protoCrop.GetItemNameToken(HeroItemExtensions.ItemNameType.PLURAL));
                string text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "NeedMoreItems", new object[] { "itemName", _protoCrop.GetItemNameToken(HeroItemExtensions.ItemNameType.PLURAL) });
                // The cost is looked up by the crop's item name and is used both as the price
                // shown in the dialog and as the amount BuyThroughPlant charges.
                int cost = ItemManager.Instance.GetItemCost(_protoCrop.GetItemName());

                OutOfResourceDialog.Open(
                    title,
                    text,
                    _protoCrop.icon,
                    OutOfResourceDialog.DEFAULT_AMOUNT.ToStringInvariant(),
                    Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("App", "BuyEm"),
                    cost.ToStringInvariant(),
                    BuyThroughPlant(interactDelegate, cost),
                    () => { }
                );

                
                shouldShowBuyout = false;
            }

            return;
        } 

        // Success does not set shouldInterruptDrag, so the drag keeps scanning and can plant on
        // further plots in the same drag.
        if (interactDelegate.OnInteract(_protoCrop.id))
        {
            // The cast requires every delegate that accepts a crop id to be a GenericCropStage;
            // any other type throws InvalidCastException.
            lastPlanted = (GenericCropStage) interactDelegate;
        }     
    }

    /// <summary>
    /// Returns the dialog's buy callback. It confirms spending buythroughAmount hard currency under
    /// the mill stats category; on yes it raises the need-more-premium notification when the
    /// balance is short, or removes the currency, tracks the outflow and plants as a normal hit
    /// would, including lastPlanted.
    /// </summary>
    private System.Action BuyThroughPlant(IToolInteractDelegate interactDelegate, int buythroughAmount)
    {
        return () =>
            {
                int amountToken = buythroughAmount;

                string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
                SVInventory inventoryToUse = InventoryHelper.Currency;
                string statsClass = StatCategory.mill.ToString();
                string statsFamily = _protoCrop.id;

                System.Action yesAction = () =>
                {
                    if (interactDelegate == null)
                        return;

                    if (inventoryToUse.GetCount(hardCurrency) < amountToken)
                        SVEngineNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, amountToken);

                    else
                    {
                        inventoryToUse.Remove(hardCurrency, amountToken, statsClass, statsFamily);
                        StatManager.Instance.TrackEconomy(-amountToken, "key", "outflow", "buythrough_resources", statsClass, statsFamily, _protoCrop.id);

                        if (interactDelegate.OnInteract(_protoCrop.id))
                        {
                            lastPlanted = (GenericCropStage) interactDelegate;
                        }
                        // Nulling the captured delegate makes further yes presses return at once,
                        // so one closure charges at most once.
                        interactDelegate = null;
                    }
                };

                InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, amountToken, inventoryToUse, statsClass, yesAction);
            };
    }
    private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (itemName == _protoCrop.lootItem)
        {
            UpdateCropLabelColor(_parentCropCell.CropCount);
        }
    }

    /// <summary>
    /// Only a count of exactly zero turns the label red; any other value, negative included,
    /// restores the Awake colour.
    /// </summary>
    private void UpdateCropLabelColor(int count)
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            if (count == 0)
            {
                label.color = Color.red;
            }
            else
            {
                label.color = _defaultLabelColor;
            }
        }
    }
}
