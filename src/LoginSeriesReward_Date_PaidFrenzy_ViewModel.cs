/*
 * Extends the date view model for a reward bought through an in-app purchase. Initialize finds the
 * purchase proto from the reward's iapId and the store item by its item code, then subscribes to
 * purchase success. The observables give the price, whether this date was already bought and the
 * time left on an active boost. Purchase goes through GameMECOManager. A matching success event
 * closes the parent series dialog and collects the reward.
 */
using Legacy.Wellezo.Zdk;
using Wellezo.Payments.IAP;
using UnityEngine;

public class LoginSeriesReward_Date_PaidFrenzy_ViewModel : LoginSeriesReward_Date_ViewModel
{
    private const string kLogGroup = "LoginSeriesReward_Date_PaidFrenzy_ViewModel";

    private ProtoInAppPurchase _iapData;
    private PurchasableItem _purchasableItem;
    private bool _isRewardPurchased;

    private InAppPurchaserBase InAppPurchaser { get { return InAppPurchasePackage.Instance.InAppPurchaser; } }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // The base Initialize leaves lsrDate null on bad input. Stopping here leaves _iapData
        // null, so Purchase does nothing and displayPrice stays empty.
        if (lsrDate == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(lsrDate.reward.iapId))
        {
            _iapData = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(lsrDate.reward.iapId);
            if (_iapData == null)
            {
                SVDebugLog.SplunkLogError("LoginSeriesReward_Date_ViewModel.initialize invalid IAP:" + lsrDate.reward.iapId, string.Empty, string.Empty);
                return;
            }

            // The handler is subscribed only when the purchaser and its item map exist. Without
            // them, no success callback reaches this view model.
            if (InAppPurchasePackage.instance != null && InAppPurchasePackage.instance.InAppPurchaser != null
                && InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById != null)
            {
                // If the item code is not in the map, _purchasableItem stays null and displayPrice
                // gives an empty string.
                InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById.TryGetValue(_iapData.itemCode, out _purchasableItem);
                GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;
            }
        }
    }

    protected override void OnDestroy()
    {
        // Detaches the handler, so a destroyed view model gets no more purchase callbacks.
        GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
    }

    #region Observables

    [Observe(ObserveFrequency.Second)]
    public override bool shouldShowTimer
    {
        get
        {
            // Once the reward is bought, the active timer replaces the base countdown, so the two
            // are never both true.
            bool shouldShow = !shouldShowActiveTimer && base.shouldShowTimer;
            return shouldShow;
        }
    } 

    [Observe(ObserveFrequency.Second)]
    public bool shouldShowActiveTimer
    {
        get
        {
            return isRewardPurchased;
        }
    } 

    [Observe(ObserveFrequency.Second)]
    public int rewardDuration
    {
        get
        {
            return lsrDate.reward.duration;
        }
    } 

    [Observe(ObserveFrequency.Second)]
    public bool isRewardPurchased
    {
        get 
        {
            // The flag latches. It becomes true when the active paid series lists this date id in
            // dateIdsRewarded, and after that the manager is no longer asked.
            if (_isRewardPurchased == false)
            {
                LoginSeriesReward_Series activeSeries = LoginSeriesRewardManager.Instance.GetActivePaidSeries();
                if (activeSeries != null && activeSeries.dateIdsRewarded.ContainsKey(lsrDate.id))
                {
                    _isRewardPurchased = true;
                }
            }

            return _isRewardPurchased;
        }
    } 

    [Observe(ObserveFrequency.Second)]
    public long timeLeftActiveReward
    {
        get
        {
            // Only BOOST rewards have remaining time. Other types, and a boost with no active
            // instance, give 0.
            if (lsrDate.reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
            {
                Boost boost = BoostManager.GetActiveBoostById(lsrDate.reward.rewardId);
                if (boost == null)
                {
                    return 0;
                }
                
                return boost.GetRemainingDuration();
            }

            return 0;
        }
    }

    public bool isRewardActive
    {
        get
        {
            if (lsrDate.reward.type != ProtoLoginSeriesReward_Reward.Type.BOOST)
            {
                return false;
            }

            return timeLeftActiveReward > 0;
        }
    }

    [Observe(ObserveFrequency.Second)]
    public string displayPrice
    {
        get
        {
            if (_purchasableItem != null)
            {
                return _purchasableItem.DisplayPrice;
            }

            return string.Empty;
        }
    } 

    #endregion

    #region Commands

    public void OnPurchaseClicked()
    {
        Purchase();
    }

    #endregion

    public void Purchase()
    {
        if (_iapData == null)
        {
            return;
        }

        GameMECOManager.Singleton.PurchaseItem(_iapData);
    }

    public void OnPurchaseSuccessful(string purchasedItemCode, ProtoInAppPurchase protoInAppPurchase)
    {
		if (_iapData == null)
		{
			return;
		}
		// Every subscriber receives every purchase, so only a purchase whose item code matches
		// this date's IAP is handled.
		if (purchasedItemCode.Equals(_iapData.itemCode))
		{
			// Remove registration so that new dialogs don't listen for the same purchase (in particular, not the parent
			// we're about to close.)
			GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
			// If the parent is of another type, the cast gives null and only Collect runs.
			LoginSeriesReward_Series_PaidFrenzy_ViewModel parentViewModel = _parent as LoginSeriesReward_Series_PaidFrenzy_ViewModel;
			if (parentViewModel)
			{
				parentViewModel.OnCloseClicked();
			}
			Collect();
		}
    }

}
