using UnityEngine;

/// <summary>
/// Order builder that ensures the generated tasks have a shared quantity.
/// </summary>
public class SharedQuantityOrderBuilder : DefaultOrderBuilder
{
    /// <summary>
    /// -1 means no quantity has been taken yet. Only a positive first quantity is cached, so a zero
    /// quantity keeps the next task as the source.
    /// </summary>
    private int _cachedQuantity = -1;

    public SharedQuantityOrderBuilder(ProtoOrderSchema schema) : base(schema)
    {
    }

    #region DefaultOrderBuilder

    protected override void ResetBuilder()
    {
        base.ResetBuilder();
        _cachedQuantity = -1;
    }

    protected override OrderTask BuildTask(AbstractOrderTaskBuilder taskBuilder, OrderItemSourcePool itemPool)
    {
        OrderTask task = null;
        if (taskBuilder != null)
        {
            task = taskBuilder.BuildTask(itemPool);
            if (task != null)
            {
                if (_cachedQuantity > 0)
                {
                    //  Task has been seen before, adjust to cached quantity
                    task.Quantity = _cachedQuantity;
                }
                else
                {
                    _cachedQuantity = task.Quantity;
                }
            }
        }

        return task;
    }

    #endregion
}
