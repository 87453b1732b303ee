/*
 * Defines one social daily bonus reward: an item id and quantity, filter and category data, a spin
 * level, a max level and per-spin drop rates. Quantity lets an amount expression override the
 * fixed amount and never reports less than 1. GetDropRate reads dropRates by spin index.
 */
using System;
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(221, typeof(ProtoData))]
public class ProtoSocialDailyBonusReward: ProtoData, IReward
{
    [ProtoMember(2, IsRequired = false)]
    public string itemId { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int amount { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression filterExpression { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public SocialDailyBonusRewardType category { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public int spinLevel { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public float[] dropRates { get; set; }
    
	[ProtoMember(12, IsRequired = false)]
	public int maxLevel{ get; set; }

	[ProtoMember(13, IsRequired = false)]
	public ProtoExpression amountExpression { get; set; }

    public string ItemId { get { return this.itemId; } }
    public int Quantity
    {
        get
        {
			// When amountExpression is set, the fixed amount is ignored and 1 is passed as the
			// expression's default.
			int amount = (this.amountExpression != null) ? this.amountExpression.EvaluateOrDefault(1) : this.amount;   
			// Clamps the result to at least 1: an amount of 0 or -3 yields 1, while 5 stays 5.
			return Math.Max(1, amount);
        }
    }

    /// <summary>
    /// Returns the drop for a given bonus spin
    /// </summary>
    /// <param name="stage">Spin index (zero-based)</param>
    public float GetDropRate(int stage)
    {
        // Stages past the end of dropRates return 0 rather than throwing; with dropRates {0.5,
        // 0.2}, stage 1 gives 0.2 and stage 2 gives 0.
        return (stage < dropRates.Length) ? dropRates[stage] : 0;
    }
}
