/*
 * A reward cell that plays its reward drop, then raises the static RewardDoobered action so that
 * open reward dialogs can count the drops, and then deactivates its own game object.
 */
using System;

public class CruiseShipRewardCellViewModel : ItemRewardCellViewModel
{
    public static Action RewardDoobered;
    
    public CruiseShipRewardCellViewModel() : base()
    {
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
    }

    public static void RaiseRewardDoobered()
    {
        if (RewardDoobered != null)
        {
            RewardDoobered();
        }
    }
    
    public void Doober()
    {
        DropDoober(false, true, false);
        RewardDoobered();
        gameObject.SetActive(false);
    }
}
