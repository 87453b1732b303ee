/*
 * Order slot view model for a leaderboard event offer, built on OrderDetailViewModel. Start
 * subscribes to boost activation and expiry, resource changes and its own PropertyChanged, and
 * OnDestroy removes the same handlers. Activation raises the four boost properties, while expiry
 * raises only isBoostActive. On delivery, pending orderboard rewards are granted before the base
 * delivery handling runs.
 */
using System.ComponentModel;
using UnityEngine;

public class LeaderboardEventV2_OfferSlotViewModel : OrderDetailViewModel
{
  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    base.Initialize(parent, models);
  }

  public void Start()
  {
    this.SubscribeToEvents();
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
    this.UnsubscribeFromEvents();
  }

  /// <summary>
  /// The boost and resource events are static, so this instance stays referenced by them until
  /// UnsubscribeFromEvents runs.
  /// </summary>
  public override void SubscribeToEvents()
  {
    BoostManager.OnBoostActivated += new System.Action<Boost>(this.OnBoostActivated);
    BoostManager.OnBoostExpired += new System.Action<Boost>(this.OnBoostExpired);
    SVEngineNotifications.ResourceChanged += new SVEngineNotifications.ResourceChangedHandler(this.OnResourceChanged);
    this.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
  }

  public override void UnsubscribeFromEvents()
  {
    BoostManager.OnBoostActivated -= new System.Action<Boost>(this.OnBoostActivated);
    BoostManager.OnBoostExpired -= new System.Action<Boost>(this.OnBoostExpired);
    SVEngineNotifications.ResourceChanged -= new SVEngineNotifications.ResourceChangedHandler(this.OnResourceChanged);
    this.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
  }

  protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    string propertyName = e.PropertyName;
  }

  protected void OnResourceChanged(string inventory, string item, int amount, int delta, bool updateHud = true)
  {
    // Only changes in the currency inventory are considered. After that, the selected order's
    // tasks are scanned for one whose ItemId matches the changed item.
    if (!(inventory == "currency"))
      return;
    bool orderNeedsItem = false;
    if (this._selectedModel.CurrentOrder.Tasks != null && this._selectedModel.CurrentOrder.Tasks.Count > 0)
    {
      for (int index = 0; index < this._selectedModel.CurrentOrder.Tasks.Count; ++index)
      {
        if (this._selectedModel.CurrentOrder.Tasks[index].ItemId == item)
          orderNeedsItem = true;
      }
    }
    if (!orderNeedsItem)
      return;
  }

  private void OnBoostActivated(Boost boost)
  {
    this.NotifyPropertyChanged("isBoostActive");
    this.NotifyPropertyChanged("getActiveBoostId");
    this.NotifyPropertyChanged("getActiveBoostPercent");
    this.NotifyPropertyChanged("getActiveBoostIcon");
  }

  /// <summary>
  /// Expiry refreshes only isBoostActive; the id, percent and icon bindings keep their last
  /// notified values.
  /// </summary>
  private void OnBoostExpired(Boost boost)
  {
    this.NotifyPropertyChanged("isBoostActive");
  }

  protected override void OnDelivered()
  {
    // GrantPendingRewardsSilently is called for _orderboardId before base.OnDelivered runs.
    OrderboardManager.Instance.GrantPendingRewardsSilently(this._orderboardId, false, null);
    base.OnDelivered();
  }
}
