/*
 * A draggable feed icon for a critter habitat, built on CropToolBase. Setup stores the feed id and
 * its cell, makes the single target the only object the base drag loop can hit, and colours the
 * count label. On a hit, OnEntityInteraction feeds by sending "<item id>:1" to the target's
 * delegate and playing a fly-to effect. If the cell is empty, it instead opens a buyout dialog
 * once, and buying spends hard currency and sends "<item id>:0". ResourceChanged events keep the
 * label red while the count is below one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CritterHabitatFeedTool : CropToolBase
{
    private string _feedId;
    private CritterHabitatFeedCell _parentCell;
    public AnimalFeedAnim _animalFeedAnimPrefab;
    /// <summary>
    /// Captured from the label in Awake so UpdateCropLabelColor can restore it after showing red;
    /// stays black if no UILabel is found.
    /// </summary>
    private Color _defaultLabelColor =  Color.black;

    /// <summary>
    /// Armed by Setup only when the cell starts empty and cleared once the dialog opens, so the
    /// buyout dialog shows at most once per Setup.
    /// </summary>
    bool shouldShowBuyout = false;

	// Use this for initialization
    private void Awake()
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if(null != label)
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
    public void Setup(string feedId, CritterHabitatFeedCell cell, Transform parent, GameObject targetObject, bool forceHideArrow)
    {

        _feedId = feedId;
        _parentCell = cell;
        var itm = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);

        if (itm != null)
        {
            UIHelper.SetIcon(itm.icon, ModelSprite);
        }

        // Only the target goes into the map-object set, so the base Update loop raycasts against
        // nothing else.
        HashSet<GameObject> mapObjects = new HashSet<GameObject>();
        mapObjects.Add(targetObject);

        _Setup(parent, mapObjects, targetObject, forceHideArrow);

        UpdateCropLabelColor(cell.Count);

        if(_parentCell.Count <= 0)
        {
            shouldShowBuyout = true;
            return;
        }
    }

    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        ProtoInventoryItem itm = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);

        // With no feed left a hit never feeds; it can only open the dialog, and only on the first
        // such hit.
        if (_parentCell.Count <= 0)
        {
            if (shouldShowBuyout && itm != null)
            {
                StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_feed_OOR", "OOR", _feedId, 1);

                // The feed item is known to exist here.
                string title = OutOfResourceDialog.GetTitleText(itm.GetItemNameToken());
                string text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "NeedMoreItems", new object[] { "itemName", itm.GetItemNameToken() });
                int cost = ItemManager.Instance.GetItemCost(itm.id, 1);

                OutOfResourceDialog.Open(
                    title,
                    text,
                    itm.icon,
                    OutOfResourceDialog.DEFAULT_AMOUNT.ToStringInvariant(),
                    Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("App", "BuyEm"),
                    cost.ToStringInvariant(),
                    BuyThroughUse(interactDelegate, cost),
                    () => { }
                );
                    
                
                shouldShowBuyout = false;
                // Freezes the base drag loop for the rest of this drag; SetState clears the flag
                // on the next real state change.
                shouldInterruptDrag = true;
            }

            return;
        } 

        // For feed id "x" the delegate receives "x:1"; the effect plays and the drag stops only
        // when the delegate returns true.
        if (itm != null && interactDelegate.OnInteract(itm.id+":"+1))
        {
            if(null != _animalFeedAnimPrefab)
            {
                GameObject go_effect = GameObject.Instantiate(_animalFeedAnimPrefab.gameObject) as GameObject;
                go_effect.transform.SetParent(UICamera.mainCamera.transform);
                AnimalFeedAnim anim = go_effect.GetComponent<AnimalFeedAnim>();
                if (null != anim)
                {
                    anim.Setup(ModelSprite.gameObject, targetObject.transform.position);
                }
                  
            }

            shouldInterruptDrag = true;
        }     
    }

    /// <summary>
    /// Builds the dialog's buy callback. It asks InventoryHelper to confirm spending
    /// buythroughAmount hard currency; on yes, a short balance raises the need-more-premium
    /// notification, otherwise the currency is removed, the outflow is tracked, and the delegate is
    /// sent "&lt;item id&gt;:0".
    /// </summary>
    private System.Action BuyThroughUse(IToolInteractDelegate interactDelegate, int buythroughAmount)
    {
        return () =>
            {
                ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_feedId);

                string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
                SVInventory inventoryToUse = InventoryHelper.Currency;
                string statsClass = StatCategory.habitat.ToString();
                string statsFamily = item.id;

                System.Action yesAction = () =>
                {
                    if (interactDelegate == null)
                        return;

                    if (inventoryToUse.GetCount(hardCurrency) < buythroughAmount)
                        SVEngineNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, buythroughAmount);

                    else
                    {
                        inventoryToUse.Remove(hardCurrency, buythroughAmount, statsClass, statsFamily);
                        StatManager.Instance.TrackEconomy(-buythroughAmount, "key", "outflow", "buythrough_resources", statsClass, statsFamily, item.id);

                        interactDelegate.OnInteract(item.id + ":" + 0);
                        // Nulling the captured delegate makes later yes presses return at the top,
                        // so one closure charges and feeds at most once.
                        interactDelegate = null;
                    }
                };

                InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buythroughAmount, inventoryToUse, statsClass, yesAction);
            };
    }
    /// <summary>
    /// Only changes to this feed item recolour the label, using the cell's current count rather
    /// than the event's amount.
    /// </summary>
    private void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (itemName == _feedId)
        {
            UpdateCropLabelColor(_parentCell.Count);
        }
    }

    /// <summary>
    /// Counts below one, negatives included, turn the label red; anything else restores the colour
    /// captured in Awake.
    /// </summary>
    private void UpdateCropLabelColor(int ownedCount)
    {
        UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
        if (null != label)
        {
            if (ownedCount < 1)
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
