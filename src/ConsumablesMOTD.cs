/*
 * MOTD card for a consumables in-app purchase. Start looks up the purchase record named by the
 * card's data id, then the store item with that record's item code, and initializes the view
 * model. The getters expose price, icons, names and amounts from those two lookups. Buying closes
 * the card first and then opens the consumables page of the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Payments.IAP;

public class ConsumablesMOTD : ViewModelBase, IMotdData
{
  private const string IAP_DIALOG_SETTING = "IAPMainDialog";

  private SVDialog _iapDialog;
  private ProtoMotd _motdData;
  private ProtoInAppPurchase _iapData;
  private Wellezo.Payments.IAP.PurchasableItem _purchasableItem;

  public ProtoMotd MotdData { get { return _motdData; } set { _motdData = value; } }
  public MotdMainDialog MotdMainDialog { get; set; }

  private void Start()
  {
    if (MotdData != null)
    {
      _iapData = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(MotdData.cardDataProtoId);

      if (_iapData != null && InAppPurchasePackage.instance != null)
      {
        if (InAppPurchasePackage.instance.InAppPurchaser != null && InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById != null)
        {
          // Stays null if any step is missing or the item code is not found, which makes
          // getDisplayPrice return an empty string.
          InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById.TryGetValue(_iapData.itemCode, out _purchasableItem);
        }
      }
    }

    // Runs after the lookups whether or not they found anything.
    if (IsInitialized == false)
    {
      Initialize();
    }
  }

  public string getDisplayPrice
  {
    get
    {
      if (_purchasableItem != null)
      {
        return _purchasableItem.DisplayPrice;
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public string[] getIcons
  {
    get
    {
      if (_iapData == null)
      {
        return null;
      }

      // Only entries whose record implements IProtoItem add an icon, so this array can be shorter
      // than getItems and getAmounts for the same purchase.
      List<string> icons = new List<string>(0);

      foreach (var itemid in _iapData.currencyAmounts)
      {
        ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemid.Key);

        if (protoData != null)
        {
          if (protoData is IProtoItem)
          {
            icons.Add((protoData as IProtoItem).icon);
          }
        }
      }

      return icons.ToArray();
    }
  }

  public string[] getItems
  {
    get
    {
      if (_iapData == null)
      {
        return null;
      }

      List<string> items = new List<string>(0);

      foreach (var itemid in _iapData.currencyAmounts)
      {
        ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemid.Key);

        if (protoData != null)
        {
          string itemname = protoData.GetItemName();
          items.Add(itemname);
        }
      }

      return items.ToArray();
    }
  }

  public int[] getAmounts
  {
    get
    {
      if (_iapData == null)
      {
        return null;
      }

      List<int> amounts = new List<int>(0);

      foreach (var itemid in _iapData.currencyAmounts)
      {
        ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemid.Key);

        // Uses the same record check as getItems, so amounts line up index by index with item
        // names.
        if (protoData != null)
        {
          amounts.Add(itemid.Value);
        }
      }

      return amounts.ToArray();
    }
  }

  public void OnCloseClicked()
  {
    SVDialog dialog = this.GetComponent<SVDialog>();
    // A standalone card closes its own SVDialog. Inside the main dialog only this card is
    // dismissed, and with neither one the case is only logged.
    if (dialog == null)
    {
      if (MotdMainDialog == null)
      {
        SVDebugLog.SplunkLog("EventBoardEventViewModel.OnCloseClick dialog=null && MotdMainDialog=null", string.Empty, string.Empty, false);
      }
      else
      {
        MotdMainDialog.DismissCardNow(this);
      }
    }
    else
    {
      dialog.CloseDialog(false, false);
    }
  }

  public void OnBuyNowClicked()
  {
    OnCloseClicked();
    IAPManager.OpenBuyPage(IAPPageCurrencyType.Consumables);
  }
}
