/*
 * Fills a cell's name labels, description labels and icon sprites from the proto database entry
 * for an item id, and spawns the item's 3D UI prefab under an anchor when one exists. Setup stores
 * the id so OnEnable can rebuild the cell after OnDisable destroys the 3D object; overrides passed
 * to Setup are not stored, so that rebuild uses the database values. Sprites are shown only when
 * no 3D visual was made or show3DAndSprites is set.
 */
using UnityEngine;

/// <summary>
/// Paginated Item Cell for display ProtoData items of any type
/// </summary>
public class ItemUICell : MonoBehaviour
{
    public UILabel[] ItemNameLabels;

    public UILabel[] ItemDescLabels;

    public UISprite[] ItemIconSprites;

    public GameObject Item3DAnchor;

    /// <summary>
    /// When true, icon sprites are shown even if a 3D visual was created.
    /// </summary>
    public bool show3DAndSprites;

    private GameObject _3DVisual;
    /// <summary>
    /// The last non-empty id passed to Setup; kept across disable so OnEnable can rebuild the cell.
    /// </summary>
    private string _itemName;


    void OnDisable()
    {
        if (_3DVisual != null)
        {
            Destroy(_3DVisual);
        }
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_itemName))
        {
            Setup(_itemName, null, null, null);
        }
    }

    /// <summary>
    /// Lets callers that hold only the GameObject set up a cell; null objects, empty ids and
    /// objects without this component are ignored.
    /// </summary>
    public static void Setup(GameObject cellObj, string itemName)
    {
        if (cellObj == null || string.IsNullOrEmpty(itemName))
        {
            return;
        }

        ItemUICell uiCell = cellObj.GetComponent<ItemUICell>();
        if (uiCell != null)
        {
            uiCell.Setup(itemName, null, null, null);
        }
    }

	public virtual void Setup(string itemName, string itemNameOverride = null, string itemDesc = null, string itemIcon = null)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }

        // Stored before the database lookup, so an unknown id is still remembered and looked up
        // again on the next OnEnable.
        _itemName = itemName;

        ProtoData item = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemName);
        if (item == null)
        {
            return;
        }

        bool hasSuccessfully3DSetup = Setup3DVisual(item);

        // For example, an item with no 3D prefab makes Setup3DVisual return false, so sprites are
        // shown whatever show3DAndSprites says.
        Setup2DVisuals(item, (show3DAndSprites || !hasSuccessfully3DSetup), itemNameOverride, itemDesc, itemIcon);
    }

    private void Setup2DVisuals(ProtoData item, bool showSprites, string itemName = null, string itemDesc = null, string itemIcon = null)
    {
        if (ItemNameLabels != null)
        {
            string newItemName = itemName;
            if (string.IsNullOrEmpty(newItemName) && item != null)
            {
                newItemName = item.GetItemName();
            }

            if (!string.IsNullOrEmpty(newItemName))
            {
                foreach (var nameLabel in ItemNameLabels)
                {
                    // protect against loc findAndReplace
                    if (nameLabel.GetComponent<SVLocLabel>() == null)
                    {
                        nameLabel.text = newItemName;
                    }
                }
            }
        }

        if (ItemDescLabels != null)
        {
            string newDesc = itemDesc;
            if (string.IsNullOrEmpty(newDesc) && item != null)
            {
                newDesc = item.GetItemDescription();
            }

            if (!string.IsNullOrEmpty(newDesc))
            {
                foreach (var descLabel in ItemDescLabels)
                {
                    if (descLabel.GetComponent<SVLocLabel>() == null)
                    {
                        descLabel.text = newDesc;
                    }
                }
            }
        }

        if (ItemIconSprites != null)
        {
            string spriteName = itemIcon;
            // The icon fallback applies only to items that implement IProtoItem; with no override
            // and no such icon the sprites are left as they were.
            if (string.IsNullOrEmpty(spriteName) && item is IProtoItem)
            {
                spriteName = (item as IProtoItem).icon;
            }

            if (!string.IsNullOrEmpty(spriteName))
            {
                foreach (var spriteItem in ItemIconSprites)
                {
                    // small icon
                    if (showSprites)
                    {
                        spriteItem.SetSprite(spriteName, false, false, true);
                    }
                    // Sprites are turned on or off only when a sprite name exists; with no name
                    // their active state stays as it was.
                    spriteItem.gameObject.SetActive(showSprites);
                }
            }
        }
    }

    private bool Setup3DVisual(ProtoData item)
    {
        if (item == null)
        {
            return false;
        }

        // The visual entry is looked up by the same id as an IProtoVisual; no anchor, no entry, an
        // empty visualUI or a failed prefab load all return false, so sprites are used instead.
        var visualProto = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(item.id);
        if (Item3DAnchor == null || visualProto == null || string.IsNullOrEmpty(visualProto.visualUI))
        {
            return false;
        }

        var itemPrefab = SVAssetManager.Load<GameObject>(visualProto.visualUI);
        if (itemPrefab == null)
        {
            return false;
        }

        // Clears the anchor first so repeated Setup calls, such as one on each OnEnable, don't
        // stack 3D visuals.
        UIHelper.RemoveAllChildren(Item3DAnchor);
        _3DVisual = NGUITools.AddChild(Item3DAnchor, itemPrefab);
        var animPlayer = _3DVisual.GetComponent<AnimationPlayer>();
        // The layer and animation randomizer are applied only when the prefab has an
        // AnimationPlayer; the method still returns true without one.
        if (_3DVisual != null && animPlayer != null)
        {
            NGUITools.SetLayer(_3DVisual, Item3DAnchor.layer);
            var animRandomizer = Item3DAnchor.GetComponent<AnimationRandomizer>();
            if (animRandomizer != null)
            {
                animRandomizer.Setup(animPlayer);
                animRandomizer.enabled = true;
            }
        }

        return true;
    }
}
