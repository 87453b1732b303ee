/*
 * Reads the free-gift reward from a settings string and keeps purchase counts and a day stamp in
 * inventory flags. The reward setting holds "item,amount". SetPurchaseFlag adds one to a flag
 * named after the reward item and stores the whole-day count since SVTime.Epoch.
 * GetTotalDaysSincePurchase later subtracts that stored count from the current day count.
 */
using System;
using Wellezo.Core.Util;

public class FreeGiftWithPurchase {
    public const string FGWP_DAYS_COOLDOWN_SETTING      = "FGWPDaysCooldown";
    public const string FGWP_REWARD_SETTING             = "FGWPItem";
    public const string FGWP_TOTAL_DAYS_FLAG            = "FGWP_TD";

    public static string GetFreeGiftItem()
    {
        string str = (string)SVProtoDatabase.GetSetting(FGWP_REWARD_SETTING);
        string[] reward = str.Split(",".ToCharArray()); // "item,amount"
        return reward[0];
    }

    public static int GetFreeGiftAmount()
    {
        string str = (string)SVProtoDatabase.GetSetting(FGWP_REWARD_SETTING);
        string[] reward = str.Split(",".ToCharArray());
        // With "item,amount" the amount is parsed. A setting without a comma yields 0, and a
        // non-numeric amount makes int.Parse throw.
        return ( reward.Length > 1 ? int.Parse(reward[1]) : 0 );
    }

    public static int GetTotalDaysSincePurchase()
    {       
        DateTime epochTime                          = SVTime.Epoch;
        DateTime currentTime                        = SVDateTime.Now;
        TimeSpan dateDuration                       = currentTime - epochTime;       
        int freeGiftTotalDaysFlag                   = InventoryHelper.GetFlag(FGWP_TOTAL_DAYS_FLAG);
        
        // Example: 200 whole days since epoch now and a stored flag of 195 gives 5.
        return (int)dateDuration.TotalDays - freeGiftTotalDaysFlag;
    }

    public static void SetPurchaseFlag()
    {
        // Set purchases
        string fgwpItem             = GetFreeGiftItem();
        int purchasesSinceStart     = InventoryHelper.GetFlag(fgwpItem) + 1;

        InventoryHelper.SetFlag(fgwpItem, purchasesSinceStart);

        // Set total days
        SetTotalDaysFlag(new TimeSpan(0, 0, 0));
    }

    public static void SetTotalDaysFlag(TimeSpan offSet)
    {           
        DateTime epochTime          = SVTime.Epoch;
        DateTime currentTime        = SVDateTime.Now;
        TimeSpan dateDuration       = currentTime - epochTime;

        // Only a positive offset moves the stamp back. A zero or negative offset stores today's
        // day count.
        if (offSet.TotalDays > 0)
            dateDuration = dateDuration - offSet;

        InventoryHelper.SetFlag(FGWP_TOTAL_DAYS_FLAG, (int)dateDuration.TotalDays);
    }
};
