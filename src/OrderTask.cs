/// <summary>
/// The most basic unit for an order - consisting of a requested InventoryItem and quantity
/// </summary>
public class OrderTask
{
    /// <summary>
    /// A single shared sentinel instance. IsEmptyTask compares by reference, so a separately
    /// constructed task with an empty id and zero quantity does not count as empty.
    /// </summary>
    public static OrderTask EMPTY_TASK = new OrderTask(string.Empty, 0, null);

    private string _itemId;

    public string ItemId
    {
        get
        {
            return _itemId;
        }
    }

    public int Quantity { get; set; }

    public ItemReward Reward { get; set; }

    public bool IsEmptyTask
    {
        get
        {
            return this == EMPTY_TASK;
        }
    }

    public OrderTask(string itemId, int quantity, ProtoOrderItemSource itemSource = null)
    {
        _itemId = itemId;

        Quantity = quantity;

        // A per-task reward is created only when both expressions exist, the amount evaluates
        // above zero and the item id is non-empty. Otherwise Reward stays null. An expression that
        // fails to evaluate falls back to 0 or an empty string, which also means no reward.
        if (itemSource != null && itemSource.rewardItemExpression != null && itemSource.rewardAmountExpression != null)
        {
            int rewardAmount = itemSource.rewardAmountExpression.EvaluateOrDefault(0);
            if (rewardAmount > 0)
            {
                string rewardItemId = itemSource.rewardItemExpression.EvaluateOrDefault(string.Empty);
                if (rewardItemId.IsNotNullOrEmpty())
                {
                    Reward = new ItemReward(rewardItemId, rewardAmount);
                }
            }
        }
    }

    public override string ToString()
    {
        return string.Format("[{0}, {1}]", ItemId, Quantity);
    }
}
