/*
 * Scales and then caps the quantity of the task returned by the inner builder; a null task passes
 * through unchanged.
 */
using UnityEngine;


public class QuantityCappedTaskDecorator : AbstractTaskBuilderDecorator
{
	public QuantityCappedTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		
	}
	
	public override OrderTask	BuildTask(OrderItemSourcePool sourcePool)
	{		
        OrderTask orderTask = _internalBuilder.BuildTask(sourcePool);

        // Capped random
        if (orderTask != null)
        {
            int taskQuantity = orderTask.Quantity;
            float preCapModifier = 1f;
            if (_builderData.quantityPreCapModifier > 0)
            {
                preCapModifier = _builderData.quantityPreCapModifier;
            }
            // A pre-cap modifier of 0 or less counts as 1. Example: quantity 7, modifier 0.5 and
            // cap 5 give floor(3.5) = 3, then min(5, 3) = 3. Quantity 1 at modifier 0.5 becomes 0.
            // The cap falls back to 1.
            taskQuantity = Mathf.FloorToInt(preCapModifier * taskQuantity);

            int maxQuantity = _builderData.capValueExpression.EvaluateOrDefault(1);

            taskQuantity = Mathf.Min(maxQuantity, taskQuantity);

            orderTask.Quantity = taskQuantity;
        }
	
        return orderTask;
		
	}
	
	
	/********************************
		VALIDATION	
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return !data.capValueExpression.IsNullOrEmpty();
	}
}
