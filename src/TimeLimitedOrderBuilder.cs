using UnityEngine;

public class TimeLimitedOrderBuilder : DefaultOrderBuilder
{
    private int _craftTimeLeft;

    public TimeLimitedOrderBuilder(ProtoOrderSchema schema) : base(schema)
    {
    }

    #region DefaultOrderBuilder

    protected override void ResetBuilder()
    {
        base.ResetBuilder();

        _craftTimeLeft = _schema.maxCraftTimeSeconds;
    }

    protected override AbstractOrderTaskBuilder GetTaskBuilderForIndex(int index)
    {
        // Indexes past the end of taskBuilders reuse the last builder data, which keeps the
        // per-task time override applied.
        index = Mathf.Min(index, _schema.taskBuilders.Length - 1);

        ProtoOrderTaskBuilder builderData = _schema.taskBuilders[index];
        // This writes into the shared schema data, so the override stays on that builder entry
        // until the next call sets it again. A spent budget is written as -1, as 0 reads as no override.
        builderData.maxCraftingTimeSecondsOverride = Mathf.Min(builderData.maxCraftingTimeSeconds, _craftTimeLeft > 0 ? _craftTimeLeft : -1);

        return AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(builderData);
    }

    protected override void AddChosenItemToState(ProtoOrderItemSource itemSource, int quantity, bool shouldAffectTypeCounts)
    {
        var itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemSource.itemId);
        if (itemData != null)
        {
            // Each chosen task uses up quantity × creation time of the budget. Example: a
            // 600-second budget and 4 items at 90 seconds leave 240. Items missing from the
            // database use none.
            _craftTimeLeft -= quantity * itemData.creationTimeSeconds;
        }

        base.AddChosenItemToState(itemSource, quantity, shouldAffectTypeCounts);
    }

    #endregion
}
