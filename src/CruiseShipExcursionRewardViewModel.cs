/*
 * Shows the rewards for a completed cruise excursion and grants them when the player collects.
 * CollectRewards grants each reward by its type, records currency inflow, calls DropDoober on the
 * child reward cells, then reports the happiness gained to stats and to the current cruise's
 * leaderboards.
 */
using Wellezo.Core.Util;

public class CruiseShipExcursionRewardViewModel : CruiseShipViewModelBase
{
    public CruiseShipExcursionRewardViewModel()
    {
        
    }

    public void Start()
    {
        if (!IsInitialized)
        {
            // A view started without prior setup initializes itself with no parent and no models.
            Initialize(null, null);
        }
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
    }

    public BaseReward[] GetRewards
    {
        get
        {
            // Builds a new array from the manager on each access; CollectRewards reads it once and
            // loops over that array.
            return CruiseShipManager.Instance.GetExcursionCompleteReward().ToArray();
        }
    }
    
    public void CollectRewards()
    {
        var happyAmount = 0;
        
        foreach (var reward in GetRewards)
        {
            if (reward is ItemReward)
            {
                var iReward = reward as ItemReward;
                iReward.GrantSilently(true, true, false);
                if (iReward.ItemId == "happiness")
                {
                    // Assigned rather than added, so with several happiness rewards only the last
                    // one's quantity is kept.
                    happyAmount = iReward.Quantity;
                }
            }
            else if (reward is MarketItemReward)
            {
                (reward as MarketItemReward).Grant(false);
            }

            //Track currency inflow from the excursion bonus
            if (reward.ItemId == GameProtoDatabase.GetHardCostCurrencyName() || 
                reward.ItemId == GameProtoDatabase.GetSoftCostCurrencyName() ||
                GameProtoDatabase.IsSpecialCurrency(reward.ItemId))
            {
                // Only hard, soft or special currencies are tracked; other items are granted
                // without an economy event.
                StatManager.Instance.TrackEconomy(reward.Quantity, reward.ItemId, "inflow", 
                    "cruise", "excursion_bonus", null, null);
            }
        }
        
        var toDrop = GetComponentsInChildren<ItemRewardCellViewModel>();
        for(var i = 0; i < toDrop.Length; i++)
        {
            toDrop[i].DropDoober(false, false, false);
        }
        
        //Tracking Stat happiness,excursion_bonus with amount.
        if (_context != null && _context.CurrentCruise != null)
        {
            StatManager.Instance.TrackCount("game_actions",
                "happiness", "excursion_bonus", 
                string.Empty, _context.CurrentCruise.Id, 
                AllianceManager.CurrentAlliance.Id, happyAmount);
            // The local score is added before the forced refresh, so the leaderboard shows the
            // gain until server data replaces it.
            _context.CurrentCruise.AddLocalScoreToLeaderboards(happyAmount);
            _context.CurrentCruise.ForceRefreshLeaderboards(false);
        }

    }
}
