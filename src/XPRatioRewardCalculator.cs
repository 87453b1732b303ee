using UnityEngine;
using System.Collections.Generic;


public class XPRatioRewardCalculator : AbstractRewardCalculator 
{
    /********************************************
        CONSTANTS
    ********************************************/
    private const int   COIN_INTENDED_DOOBER_AMT = 3;
    private const int   XP_INTENDED_DOOBER_AMT = 2;

	
	public XPRatioRewardCalculator(ProtoOrderRewardCalculator calculatorData) : base(calculatorData)
	{
		
	}
	
	/// <summary>
	/// Splits the multiplied task value into experience and soft currency. For example, a value of
	/// 100 with a ratio of 0.3 gives 30 xp and 70 coins.
	/// </summary>
	public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
	{
        List<ItemReward> rewards = new List<ItemReward>(2);
		
		// Figure out the ratio of xp to coins
		int value = GetTotalValueOfTasks(tasks);
		value = ApplyMultipliers(value);

        int xpAmt = GetXPRatioForValue(value, _protoData.xpRatioRange);


        int doobersAmt = value - xpAmt;

        // A ratio below 0 or above 1 can push one share negative, so both shares are clamped to
        // zero.
        xpAmt = Mathf.Max(xpAmt, 0);
        doobersAmt = Mathf.Max(doobersAmt, 0);

        if (doobersAmt > 0)
        {
            rewards.Add(new ItemReward(GameProtoDatabase.GetSoftCostCurrencyName(), doobersAmt));
        }
        if (xpAmt > 0)
        {
            rewards.Add(new ItemReward("xp", xpAmt));
        }
        // Guarantees at least one coin, so an order never pays nothing.
        if (rewards.Count == 0)
        {
            rewards.Add(new ItemReward(GameProtoDatabase.GetSoftCostCurrencyName(), 1));
        }
            
		return rewards;
	}
	

    /// <summary> 
    /// Given a value (usually tasks value) we are calculating a ratio of xp to a value,
    /// Where value is usually "doobers" to keep the currency coming in from the order board
    /// </summary>
    public static int GetXPRatioForValue(int value, Range<float> ratioRange)
    {
        float randRatio = RangeUtil.GetRandom(ratioRange);
        int xp = Mathf.FloorToInt(value * randRatio);

        return xp;
    }

}
