/*
 * Base for reward calculators that wrap another; subclasses call the held tail calculator and add
 * to its result.
 */
using UnityEngine;


public abstract class RewardCalculatorDecoratorBase : AbstractRewardCalculator 
{
	protected readonly AbstractRewardCalculator _tailCalculator;
	
	public RewardCalculatorDecoratorBase(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) : base(calculatorData)
	{
		_tailCalculator = tailCalculator;
	}
}
